// Stand-in for the Windows Runtime's Windows.Foundation and Windows.Foundation.Collections:
// the async status types, Point and PropertyValue that src calls, and one operation that the
// other stand-ins answer through.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Windows.Foundation
{
    public enum AsyncStatus
    {
        Started,
        Completed,
        Canceled,
        Error
    }

    public interface IAsyncInfo
    {
        AsyncStatus Status { get; }
    }

    public interface IAsyncOperation<TResult> : IAsyncInfo
    {
        TResult GetResults();
    }

    /// <summary>
    /// Runs its work on the thread pool; Status stays Started until the work is done, then reads
    /// Completed, or Error if the work threw.
    /// </summary>
    internal sealed class TaskAsyncOperation<TResult> : IAsyncOperation<TResult>
    {
        private readonly Task<TResult> task;

        public TaskAsyncOperation(Func<TResult> work)
        {
            task = Task.Run(work);
        }

        public AsyncStatus Status
        {
            get
            {
                if (!task.IsCompleted)
                {
                    return AsyncStatus.Started;
                }

                return task.IsFaulted ? AsyncStatus.Error : AsyncStatus.Completed;
            }
        }

        public TResult GetResults()
        {
            return task.GetAwaiter().GetResult();
        }
    }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    public static class PropertyValue
    {
        public static object CreateString(string value)
        {
            return value;
        }
    }
}

namespace Windows.Foundation.Collections
{
    public interface IPropertySet : IDictionary<string, object>
    {
    }
}
