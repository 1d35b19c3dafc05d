// Stand-in for the citizen card middleware's SDK: the readers and cards come from the
// setting PTEID_READERS, one entry a reader, separated by ';', each the given name of the
// holder of the card in that reader, or empty where the reader holds no card.
using System;
using System.Linq;

namespace pt.portugal.eid
{
    public class PTEID_ReaderSet
    {
        private static PTEID_ReaderSet readerSet;
        private readonly PTEID_ReaderContext[] readers;

        private PTEID_ReaderSet(string setting)
        {
            readers = string.IsNullOrEmpty(setting) ? new PTEID_ReaderContext[0]
                : setting.Split(';').Select(givenName => new PTEID_ReaderContext(givenName)).ToArray();
        }

        public static void initSDK()
        {
            readerSet = new PTEID_ReaderSet(Environment.GetEnvironmentVariable("PTEID_READERS"));
        }

        public static void releaseSDK()
        {
            readerSet = null;
        }

        public static PTEID_ReaderSet instance()
        {
            return readerSet;
        }

        public uint readerCount()
        {
            return (uint)readers.Length;
        }

        public PTEID_ReaderContext getReaderByNum(uint num)
        {
            return readers[num];
        }
    }
}
