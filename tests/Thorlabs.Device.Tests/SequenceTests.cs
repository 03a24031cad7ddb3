/*
 * Tests LCCSequence, the editable list of voltage steps, and SeqItem, a single step that refuses
 * out-of-range values and rounds its voltage. Each test builds its sequence on a data service that
 * is never opened, after running the plugin bootstrapper, so no device is involved.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Thorlabs.Device.Plugin;
using Thorlabs.Device.Plugin.Model;
using Xunit;

namespace Thorlabs.Device.Tests
{
    public class SequenceTests
    {
        private readonly LCCSequence sequence;

        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts with a fresh, empty
        /// sequence.
        /// </summary>
        public SequenceTests()
        {
            new PluginBootstrapper().Run();
            sequence = new LCCSequence(new LCCDataService());
        }

        [Fact]
        public void SetSequenceStepsUpOrDownIncludingTheEnd()
        {
            // Going from 0 to 1 in steps of 0.25 gives five items with both ends included, indexed
            // from 1, and every item gets the given duration.
            sequence.SetSequence(0, 1, 0.25f, 200);
            Assert.Equal(new[] { 0f, 0.25f, 0.5f, 0.75f, 1f }, sequence.Items.Select(i => i.Voltage));
            Assert.Equal(new ushort[] { 1, 2, 3, 4, 5 }, sequence.Items.Select(i => i.Index));
            Assert.All(sequence.Items, i => Assert.Equal(200u, i.Duration));

            // A start above the end steps downward through 2, 1.5 and 1, and the duration is also
            // stored as Intervals.
            sequence.SetSequence(2, 1, 0.5f, 300);
            Assert.Equal(new[] { 2f, 1.5f, 1f }, sequence.Items.Select(i => i.Voltage));
            Assert.Equal(300u, sequence.Intervals);

            // The step is a size, whatever its sign; a zero step is refused.
            Assert.True(Task.Run(() => sequence.SetSequence(0, 1, -0.5f, 200)).Wait(5000));
            Assert.Equal(new[] { 0f, 0.5f, 1f }, sequence.Items.Select(i => i.Voltage));
            Assert.Throws<ArgumentOutOfRangeException>(() => sequence.SetSequence(0, 1, 0, 200));
        }

        [Fact]
        public void AddRemoveAndClean()
        {
            // 1 to 4 in steps of 1 gives 1, 2, 3, 4; Add appends a fifth item, selects it and
            // gives it the sequence duration.
            sequence.SetSequence(1, 4, 1, 200);
            sequence.Add();
            Assert.Equal(5, sequence.Items.Count);
            Assert.Same(sequence.Items[4], sequence.SelectedItem);
            Assert.Equal(200u, sequence.SelectedItem.Duration);

            // Removing the second step moves the later values up and drops the last item.
            sequence.SelectedItem = sequence.Items[1];
            sequence.Remove();
            // Starting from 1, 2, 3, 4, 1 with position 1 selected, the selection stays at
            // position 1, which now holds the former third value, 3.
            Assert.Equal(new[] { 1f, 3f, 4f, 1f }, sequence.Items.Select(i => i.Voltage));
            Assert.Same(sequence.Items[1], sequence.SelectedItem);
            Assert.True(sequence.IsNotMinSteps);

            sequence.Clean();
            Assert.Empty(sequence.Items);
            // IsNotMinSteps is false once the list is empty, after being true with four items.
            Assert.False(sequence.IsNotMinSteps);

            // The selection from before Clean is no longer listed, so the last step goes.
            sequence.SetSequence(1, 3, 1, 200);
            sequence.Remove();
            Assert.Equal(new[] { 1f, 2f }, sequence.Items.Select(i => i.Voltage));
        }

        [Fact]
        public void StepsKeepTheirRanges()
        {
            var item = new SeqItem { Voltage = 12.3456f, Duration = 300 };
            item.Voltage = 25.5f;
            item.Duration = 100;
            item.Duration = 601;
            // 12.3456 is stored rounded to three decimals; 25.5 V and the durations 100 and 601
            // are out of range and ignored, not clamped.
            Assert.Equal(12.346f, item.Voltage);
            Assert.Equal(300u, item.Duration);
        }
    }
}
