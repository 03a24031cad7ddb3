/*
 * Contract for a repeating polling task: callers subscribe to the execute and failure events, can
 * set the interval, start and stop the polling, and cancel a single run.
 */
namespace Thorlabs.Device.Shared.PoolingService
{
    public interface IPoolingService
    {
        event PoolingExecuteEventHandler PoolingExecuteEvent;
        event PoolingExecuteFailedEventHandler PoolingExecuteFailedEvent;
        //开始轮询
        void StartPooling();
        //停止轮询
        void StopPooling();
        //取消单次轮询
        void CancelSinglePooling();
        //设置间隔周期
        void SetInterval(int interval);

        void Dispose();
    }
    public delegate void PoolingExecuteEventHandler(object sender, PoolingExecuteEventArgs e);
    public delegate void PoolingExecuteFailedEventHandler(object sender, PoolingExecuteFailedEventArgs e);
}
