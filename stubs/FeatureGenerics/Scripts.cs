// Stand-in for the host program's FeatureGenerics library: the base of a feature script, which
// keeps the script's tables and talks to the driver through the communication manager.
using System;
using System.Collections.Generic;
using System.Data;
using CommLayer;
using CommLayerInterface;
using NetworkLayout;

namespace FeatureGenerics.Scripts
{
    public abstract class FeatureScript
    {
        private readonly ICommunicationManager _commManager;
        private readonly Queue<Action> _queue = new Queue<Action>();

        protected FeatureScript(ICommunicationManager commManager, object specialParametersObject)
        {
            _commManager = commManager;
        }

        /// <summary>
        /// The script's tables by name, filled by the replies of the driver.
        /// </summary>
        protected Dictionary<string, DataTable> FeatureData { get; } = new Dictionary<string, DataTable>();

        public abstract List<ushort> UsedMemoryBanks();

        public DataTable GetData(string featureName) => FeatureData[featureName];

        /// <summary>
        /// Runs the queued actions in the order they were queued; the host calls it.
        /// </summary>
        public void ExecuteQueue()
        {
            while (_queue.Count > 0)
            {
                _queue.Dequeue()();
            }
        }

        protected void QueueAction(Action action, string featureName, ReadWriteStatus status, NetworkNode node)
        {
            _queue.Enqueue(action);
        }

        protected void ReadMemoryBank(ushort bank, byte address, byte length, Action<CommunicationMessage> callback, NetworkNode node)
        {
            var data = _commManager.ReadMemoryBank(node, bank, address, length);
            callback(new CommunicationMessage { Addr = address, Data = data });
        }

        protected void WriteMemoryBank(ushort bank, byte address, byte[] data, NetworkNode node)
        {
            _commManager.WriteMemoryBank(node, bank, address, data);
        }

        protected void UnlockMemoryBank(ushort bank, NetworkNode node)
        {
            _commManager.UnlockMemoryBank(node, bank);
        }

        protected void LockMemoryBank(ushort bank, NetworkNode node)
        {
            _commManager.LockMemoryBank(node, bank);
        }
    }
}
