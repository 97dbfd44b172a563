/*
 * Builds increasing 63-bit IDs. From high bits to low they hold milliseconds since twepoch, then
 * the datacenter and worker node field, then a sequence counter within each millisecond.
 */
using System;

namespace Garretor.Distributed.ID
{
    public class SnowFlakeIDGenerator
    {
        private readonly long node;
        private readonly int sequenceBits;
        private readonly int timestampShift;
        private readonly long twepoch;
        private long timeSequence;

        public SnowFlakeIDGenerator(long workerId, long datacenterId, int workerIdBits, int datacenterIdBits, int timestampBits, long twepoch)
        {
            // With 41 timestamp bits, 2 datacenter bits and 1 worker bit, this leaves 63-41-2-1 =
            // 19 sequence bits, and the timestamp shift is 22.
            sequenceBits = 63 - timestampBits - datacenterIdBits - workerIdBits;
            node = (datacenterId << workerIdBits | workerId) << sequenceBits;
            timestampShift = 63 - timestampBits;
            this.twepoch = twepoch;
        }

        public long NextId()
        {
            lock (this)
            {
                // Subtraction binds before the shift, so this is (ms since twepoch) <<
                // sequenceBits. It never falls below last+1, so IDs keep rising within one
                // millisecond or if the clock goes back.
                timeSequence = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - twepoch << sequenceBits, timeSequence + 1);
                return timeSequence >> sequenceBits << timestampShift | node | (timeSequence & (1L << sequenceBits) - 1);
            }
        }
    }
}
