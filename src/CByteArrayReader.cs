/// <summary>
/// Reads a byte buffer in order, with each Read advancing a shared cursor. ReadContentBytes reads a
/// length prefix and then that many bytes. A prefix byte below AnsiiBound is the length itself; a
/// larger byte gives how many following bytes build the length as big-endian digits in base
/// AnsiiMultipler.
/// </summary>
internal class CByteArrayReader
{
    private byte[] _bytes;

    private int AnsiiBound;

    private int AnsiiMultipler;

    private int _currentIndex;

    public byte Read()
    {
        var currentIndex = _currentIndex;
        var num = _bytes[currentIndex];
        _currentIndex = currentIndex + 1;
        return num;
    }

    public byte[] ReadContentBytes()
    {
        var length = ReadAdjustedLength();
        return ReadBytes(length);
    }

    private int ReadAdjustedLength()
    {
        var num3 = Read();
        var ansiiBound = AnsiiBound;

        if (num3 < ansiiBound) return num3;

        var num = 0;
        // For example, with bound 128 and multiplier 256, prefix 130 reads two bytes, and 1, 2
        // give 1*256+2 = 258.
        var num2 = num3 - ansiiBound;

        if (num2 > 0)
            do
            {
                num2--;
                num = Read() + AnsiiMultipler*num;
            } while (num2 > 0);

        return num;
    }

    public byte[] ReadBytes(int len)
    {
        // Checks before reading, so a bad length throws without moving the cursor.
        if (len < 0 || len > _bytes.Length - _currentIndex)
            throw new System.IndexOutOfRangeException();

        var array = new byte[len];
        var num = 0;

        if (0 < len)
            do
            {
                array[num] = Read();
                num++;
            } while (num < len);

        return array;
    }
}
