using System.Collections.Generic;

namespace Scanalyzer.Base_Generics
{
    /// <summary>
    /// The last port messages for the Port Comms Viewer: at most capacity of them, the oldest
    /// dropped first; used from the port threads and the UI.
    /// </summary>
    public class AutoBuffer
    {
        private Queue<string> messages = new Queue<string>();
        private int capacity;

        public AutoBuffer(int capacity)
        {
            this.capacity = capacity;
        }

        public void Add(string message)
        {
            lock (messages)
            {
                if (messages.Count == capacity)
                {
                    messages.Dequeue();
                }
                messages.Enqueue(message);
            }
        }

        public List<string> GetMessages()
        {
            lock (messages)
            {
                return new List<string>(messages);
            }
        }
    }
}
