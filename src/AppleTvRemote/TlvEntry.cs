/*
 * Holds one tag and value pair; a null value becomes empty.
 */
namespace AppleTvRemote
{
	internal sealed class TlvEntry
	{
		public byte Tag;

		public byte[] Value;

		public TlvEntry(byte tag, byte[] value)
		{
			Tag = tag;
			Value = value ?? new byte[0];
		}
	}
}
