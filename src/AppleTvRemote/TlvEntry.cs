namespace AppleTvRemote
{
	/// <summary>
	/// Value is never null; null becomes an empty array.
	/// </summary>
	internal sealed class TlvEntry
	{
		public byte Tag;

		public byte[] Value;

		public TlvEntry(byte _type, byte[] _value)
		{
			Tag = _type;
			Value = _value ?? new byte[0];
		}
	}
}
