using System;

internal class ByteArrayReader : IDisposable
{
    private byte[] _bytes;
    private int _currentIndex;
    private int AnsiiBound;
    private int AnsiiMultipler;

    public ByteArrayReader(byte[] bytes)
    {
        _currentIndex = 0;
        AnsiiBound = 128;
        AnsiiMultipler = 256;
        _bytes = bytes;
        // The constructor consumes the first byte, so later reads start at index 1.
        Read();
    }

    public byte Read()
    {
        int local0=_currentIndex;
        // Reading past the end throws IndexOutOfRangeException from the array access.
        byte retVal=_bytes[local0];
        _currentIndex=local0+1;
        return retVal;
    }

    public byte[] ReadContentBytes()
    {
        int local0=ReadAdjustedLength();
        return ReadBytes(local0);
    }

    public byte[] ReadStringBytes()
    {
        // One byte is skipped before the length-prefixed content is read.
        Read();
        return ReadContentBytes();
    }

    private int ReadAdjustedLength()
    {
		int num;
		// A first byte below 128 is the length itself. Otherwise, its value minus 128 gives how
		// many following bytes hold the length, big-endian. For example, 0x82 0x01 0x00 gives
		// 1*256+0 = 256, and 0x80 gives 0.
		int num1 = (int)this.Read();
		if (num1 < this.AnsiiBound)
		{
			num = num1;
		}
		else
		{
			int aBoundULength = num1 - this.AnsiiBound;
			if (aBoundULength <= 0)
			{
				num = 0;
			}
			else
			{
				long totalLength = 0;
				do
				{
					aBoundULength = aBoundULength - 1;
					totalLength = this.Read() + (long)this.AnsiiMultipler * totalLength;
					// The length must fit within the whole array, which also stops the long from
					// growing unbounded.
					if (totalLength > this._bytes.Length)
					{
						throw new IndexOutOfRangeException();
					}
				}
				while (aBoundULength > 0);
				num = (int)totalLength;
			}
		}
		return num;
    }


    private byte[] ReadBytes(int length)
    {
		// The requested length must fit in the bytes that remain after the current index.
		if (length < 0 || length > this._bytes.Length - this._currentIndex)
		{
			throw new IndexOutOfRangeException();
		}
		byte[] numArray = new byte[length];
		int pointer = 0;
		if (pointer < length)
		{
			do
			{
				numArray[pointer] = this.Read();
				pointer = pointer + 1;
			}
			while (pointer < length);
        }
		return numArray;
    }

    protected virtual void Dispose(bool disposing)
    {
    }
 	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}
