/*
 * Holds three integer addresses, each starting at -1 until assigned.
 */
namespace belmeto
{
    public class AddressInfoOfHexFile
    {
        public int StartDataAddr = -1;
        public int EndDataAddr = -1;
        public int AbandonAddr = -1;
    }
}
