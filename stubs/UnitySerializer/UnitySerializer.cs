// Stand-in for UnitySerializer (the byte-stream serializer the game's networking uses).
// A sequential little-endian stream: each Deserialize* reads back what the matching Serialize wrote.
// Strings and byte arrays carry an int length prefix; strings are UTF-8 and null is written as "".
// Reading past the end gives the type's default (0, false, "", an empty array, Vector2.zero).
using System;
using System.Buffers.Binary;
using System.Text;
using UnityEngine;

public class UnitySerializer
{
	private byte[] buffer;
	private int length;
	private int readPosition;

	public UnitySerializer()
	{
		buffer = new byte[64];
	}

	public UnitySerializer(byte[] data)
	{
		buffer = new byte[64];
		SetByteArray(data);
	}

	/// <summary>A copy of the bytes written so far; later writes do not change it.</summary>
	public byte[] ByteArray
	{
		get
		{
			byte[] copy = new byte[length];
			Buffer.BlockCopy(buffer, 0, copy, 0, length);
			return copy;
		}
	}

	/// <summary>Replaces the contents with a copy of data and rewinds the reader.</summary>
	public void SetByteArray(byte[] data)
	{
		length = 0;
		readPosition = 0;
		if (data != null)
		{
			Write(data, 0, data.Length);
		}
	}

	/// <summary>Drops everything written and rewinds the reader (ByteArray copies, so nothing
	/// handed out earlier changes).</summary>
	public void Clear()
	{
		length = 0;
		readPosition = 0;
	}

	#region Writers
	public void Serialize(char value)
	{
		Span<byte> b = stackalloc byte[2];
		BinaryPrimitives.WriteUInt16LittleEndian(b, value);
		Write(b);
	}

	public void Serialize(ushort value)
	{
		Span<byte> b = stackalloc byte[2];
		BinaryPrimitives.WriteUInt16LittleEndian(b, value);
		Write(b);
	}

	public void Serialize(int value)
	{
		Span<byte> b = stackalloc byte[4];
		BinaryPrimitives.WriteInt32LittleEndian(b, value);
		Write(b);
	}

	public void Serialize(float value)
	{
		Span<byte> b = stackalloc byte[4];
		BinaryPrimitives.WriteSingleLittleEndian(b, value);
		Write(b);
	}

	public void Serialize(bool value)
	{
		Span<byte> b = stackalloc byte[1];
		b[0] = value ? (byte)1 : (byte)0;
		Write(b);
	}

	public void Serialize(string value)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
		Serialize(bytes.Length);
		Write(bytes, 0, bytes.Length);
	}

	public void Serialize(byte[] value)
	{
		int count = value == null ? 0 : value.Length;
		Serialize(count);
		if (count > 0)
		{
			Write(value, 0, count);
		}
	}

	public void Serialize(Vector2 value)
	{
		Serialize(value.x);
		Serialize(value.y);
	}

	/// <summary>Message codes are two characters; a shorter code is padded with '\0'.</summary>
	public void SerializeMessageHeader(string header)
	{
		string code = header ?? string.Empty;
		Serialize(code.Length > 0 ? code[0] : '\0');
		Serialize(code.Length > 1 ? code[1] : '\0');
	}
	#endregion

	#region Readers
	public char DeserializeChar()
	{
		return (char)DeserializeUInt16();
	}

	public ushort DeserializeUInt16()
	{
		return CanRead(2) ? BinaryPrimitives.ReadUInt16LittleEndian(Take(2)) : (ushort)0;
	}

	public int DeserializeInt()
	{
		return CanRead(4) ? BinaryPrimitives.ReadInt32LittleEndian(Take(4)) : 0;
	}

	public float DeserializeFloat()
	{
		return CanRead(4) ? BinaryPrimitives.ReadSingleLittleEndian(Take(4)) : 0f;
	}

	public bool DeserializeBool()
	{
		return CanRead(1) && Take(1)[0] != 0;
	}

	public string DeserializeString()
	{
		int count = DeserializeInt();
		if (count <= 0 || !CanRead(count))
		{
			return string.Empty;
		}
		return Encoding.UTF8.GetString(Take(count));
	}

	public byte[] DeserializeByteArray()
	{
		int count = DeserializeInt();
		if (count <= 0 || !CanRead(count))
		{
			return new byte[0];
		}
		return Take(count).ToArray();
	}

	public Vector2 DeserializeVector2()
	{
		float x = DeserializeFloat();
		float y = DeserializeFloat();
		return new Vector2(x, y);
	}

	public string DeserializeMessageHeader()
	{
		char first = DeserializeChar();
		char second = DeserializeChar();
		return new string(new[] { first, second }).TrimEnd('\0');
	}
	#endregion

	private void Write(ReadOnlySpan<byte> bytes)
	{
		EnsureCapacity(length + bytes.Length);
		bytes.CopyTo(new Span<byte>(buffer, length, bytes.Length));
		length += bytes.Length;
	}

	private void Write(byte[] bytes, int offset, int count)
	{
		Write(new ReadOnlySpan<byte>(bytes, offset, count));
	}

	private void EnsureCapacity(int needed)
	{
		if (needed > buffer.Length)
		{
			Array.Resize(ref buffer, Math.Max(needed, buffer.Length * 2));
		}
	}

	private bool CanRead(int count)
	{
		if (length - readPosition >= count)
		{
			return true;
		}
		readPosition = length;
		return false;
	}

	private ReadOnlySpan<byte> Take(int count)
	{
		ReadOnlySpan<byte> span = new ReadOnlySpan<byte>(buffer, readPosition, count);
		readPosition += count;
		return span;
	}
}
