// Stand-in for the host program's communication layer and for the driver itself: the driver is
// memory banks per node, which answer reads from what they hold and take writes while unlocked.
using System;
using System.Collections.Generic;
using CommLayerInterface;
using NetworkLayout;

namespace CommLayer
{
    public interface ICommunicationManager
    {
        byte[] ReadMemoryBank(NetworkNode node, ushort bank, byte address, byte length);

        void WriteMemoryBank(NetworkNode node, ushort bank, byte address, byte[] data);

        void UnlockMemoryBank(NetworkNode node, ushort bank);

        void LockMemoryBank(NetworkNode node, ushort bank);
    }

    /// <summary>
    /// The driver: one byte per node, bank and address, zero until written. A bank takes writes
    /// only between UnlockMemoryBank and LockMemoryBank.
    /// </summary>
    public class StandInDriver : ICommunicationManager
    {
        private readonly SortedDictionary<(int Node, ushort Bank, byte Address), byte> _memory = new();
        private readonly HashSet<(int Node, ushort Bank)> _unlocked = new();

        public IReadOnlyDictionary<(int Node, ushort Bank, byte Address), byte> Memory => _memory;

        public byte[] ReadMemoryBank(NetworkNode node, ushort bank, byte address, byte length)
        {
            var data = new byte[length];
            for (var i = 0; i < length; i++)
            {
                _memory.TryGetValue((node.Address, bank, (byte)(address + i)), out data[i]);
            }

            return data;
        }

        public void WriteMemoryBank(NetworkNode node, ushort bank, byte address, byte[] data)
        {
            if (!_unlocked.Contains((node.Address, bank)))
            {
                throw new InvalidOperationException($"Memory bank 0x{bank:X} of node {node.Address} is locked.");
            }

            for (var i = 0; i < data.Length; i++)
            {
                _memory[(node.Address, bank, (byte)(address + i))] = data[i];
            }
        }

        public void UnlockMemoryBank(NetworkNode node, ushort bank) => _unlocked.Add((node.Address, bank));

        public void LockMemoryBank(NetworkNode node, ushort bank) => _unlocked.Remove((node.Address, bank));
    }
}

namespace CommLayerInterface
{
    /// <summary>
    /// A reply of the driver: the address that was read and the bytes read from it.
    /// </summary>
    public class CommunicationMessage
    {
        public byte Addr { get; set; }

        public byte[] Data { get; set; }
    }

    public enum ReadWriteStatus
    {
        Read,
        Write,
        System,
        User,
        Pending,
        Old
    }
}
