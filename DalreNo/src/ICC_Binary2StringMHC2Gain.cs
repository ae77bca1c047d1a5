/*
 * Stores a byte array through a write-only property; nothing here reads it back.
 */
namespace DalreNo
{
    public class ICC_Binary2StringMHC2Gain
    {
        private byte[] profileBytes;
        public byte[] bs { set { profileBytes = value; } }

    }
}
