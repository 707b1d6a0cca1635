/*
 * Tests a byte mapper and a log writer. A packed struct must become a fixed byte sequence and come
 * back unchanged, and bad input must leave the caller's buffer or value as it was. Twenty log
 * entries written in parallel must each appear exactly once, bracket-prefixed, on the console and
 * in the day's log file.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using EVRIVIK.StdLib.Formatting;
using EVRIVIK.StdLib.LogWriter;
using Xunit;

namespace StdLibTests
{
    /// <summary>
    /// Pack = 1 removes padding, so the size is 4 + 2 + 1 = 7 instead of 8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Sample
    {
        public int A;
        public short B;
        public byte C;
    }

    public class StdLibTests
    {
        private static readonly Sample m_Sample = new Sample { A = 0x01020304, B = -2, C = 0xAB };
        /// <summary>
        /// Little-endian field order: A gives 04 03 02 01, B = -2 gives FE FF, then C.
        /// </summary>
        private static readonly byte[] m_Bytes = { 0x04, 0x03, 0x02, 0x01, 0xFE, 0xFF, 0xAB };

        [Fact]
        public void StructToBytesAndBack()
        {
            var mapper = new MemoryMapper();
            Sample value = m_Sample;
            Assert.Equal(7, mapper.GetClassSize(ref value));
            Assert.Equal(m_Bytes, mapper.ConvertClassToBytes(m_Sample));

            Sample back = default;
            Assert.True(mapper.ConvertBytesToClass(m_Bytes, ref back));
            Assert.Equal(m_Sample, back);
        }

        [Fact]
        public void FillsCallersBufferAndLeavesTooSmallOne()
        {
            var mapper = new MemoryMapper();
            byte[] buffer = new byte[7];
            mapper.ConvertClassToBytes(ref buffer, m_Sample);
            Assert.Equal(m_Bytes, buffer);

            byte[] small = { 9, 9, 9 };
            mapper.ConvertClassToBytes(ref small, m_Sample);
            // A buffer shorter than the struct is expected to stay untouched.
            Assert.Equal(new byte[] { 9, 9, 9 }, small);
        }

        [Fact]
        public void NullOrShortBytesFailAndKeepValue()
        {
            Sample value = m_Sample;
            Assert.False(new MemoryMapper().ConvertBytesToClass(null, ref value));
            Assert.False(new MemoryMapper().ConvertBytesToClass(new byte[] { 1, 2, 3 }, ref value));
            Assert.Equal(m_Sample, value);
        }

        [Fact]
        public void ParallelEntriesEachGetOwnLine()
        {
            // The unique tag separates this run's lines from other runs in the same daily file.
            string tag = Guid.NewGuid().ToString("N");
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Parallel.For(0, 20, i => LogWriter.WriteEntry(tag + " " + i));
            }
            finally
            {
                // Restoring in finally keeps later tests from writing into the captured buffer.
                Console.SetOut(console);
            }

            string[] fileLines = File.ReadAllLines(@"C:\server\" + DateTime.Today.ToString("yyyy.MM.dd") + ".log");
            string[] consoleLines = output.ToString().Split(Environment.NewLine);
            for (int i = 0; i < 20; i++)
            {
                Predicate<string> entry = l => l.StartsWith("[") && l.EndsWith("] " + tag + " " + i);
                // Single catches both lost and duplicated or interleaved entries.
                Assert.Single(fileLines, entry);
                Assert.Single(consoleLines, entry);
            }
        }
    }
}
