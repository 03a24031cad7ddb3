using System.Linq;
using Thorlabs.Device.Plugin;
using Thorlabs.Device.Plugin.Model;
using Xunit;

namespace Thorlabs.Device.Tests
{
    public class SequenceTests
    {
        private readonly LCCSequence sequence;

        public SequenceTests()
        {
            new PluginBootstrapper().Run();
            sequence = new LCCSequence(new LCCDataService());
        }

        [Fact]
        public void SetSequenceStepsUpOrDownIncludingTheEnd()
        {
            sequence.SetSequence(0, 1, 0.25f, 200);
            Assert.Equal(new[] { 0f, 0.25f, 0.5f, 0.75f, 1f }, sequence.Items.Select(i => i.Voltage));
            Assert.Equal(new ushort[] { 1, 2, 3, 4, 5 }, sequence.Items.Select(i => i.Index));
            Assert.All(sequence.Items, i => Assert.Equal(200u, i.Duration));

            sequence.SetSequence(2, 1, 0.5f, 300);
            Assert.Equal(new[] { 2f, 1.5f, 1f }, sequence.Items.Select(i => i.Voltage));
            Assert.Equal(300u, sequence.Intervals);
        }

        [Fact]
        public void AddRemoveAndClean()
        {
            sequence.SetSequence(1, 4, 1, 200);
            sequence.Add();
            Assert.Equal(5, sequence.Items.Count);
            Assert.Same(sequence.Items[4], sequence.SelectedItem);
            Assert.Equal(200u, sequence.SelectedItem.Duration);

            // Removing the second step moves the later values up and drops the last item.
            sequence.SelectedItem = sequence.Items[1];
            sequence.Remove();
            Assert.Equal(new[] { 1f, 3f, 4f, 1f }, sequence.Items.Select(i => i.Voltage));
            Assert.Same(sequence.Items[1], sequence.SelectedItem);
            Assert.True(sequence.IsNotMinSteps);

            sequence.Clean();
            Assert.Empty(sequence.Items);
            Assert.False(sequence.IsNotMinSteps);
        }

        [Fact]
        public void StepsKeepTheirRanges()
        {
            var item = new SeqItem { Voltage = 12.3456f, Duration = 300 };
            item.Voltage = 25.5f;
            item.Duration = 100;
            item.Duration = 601;
            Assert.Equal(12.346f, item.Voltage);
            Assert.Equal(300u, item.Duration);
        }
    }
}
