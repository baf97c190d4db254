/*
 * Stores bytes in a fixed-size circular array. _start marks the oldest byte and _used counts the
 * stored bytes, so appends land at (_start + _used) modulo capacity and reads consume from _start.
 * Write and CopyFrom append and split a copy in two when it passes the array's end, and Read
 * removes from the front in the same way. All three share one lock.
 */
using System;
using System.IO;

namespace Rebex.Samples
{
	public class RoundBuffer
	{
		public byte this[int offset]
		{
			get
			{
				if (offset < 0 || offset >= _used)
				{
					throw new InvalidOperationException("Invalid offset.");
				}

				// The offset is counted from the oldest byte: with capacity 8, _start 6 and offset
				// 3, the byte comes from index 1.
				offset = (_start + offset) % _buffer.Length;
				return _buffer[offset];
			}
		}


		public int MaximumCapacity
		{
			get { return _buffer.Length; }
		}


		public int Remaining
		{
			get { return _buffer.Length - _used; }
		}


		public int Length
		{
			get { return _used; }
		}


		public RoundBuffer(int maximumCapacity)
		{
			_buffer = new byte[maximumCapacity];
		}


		public int CopyFrom(Stream stream, int count)
		{
			lock(_sync)
			{
				if (count > Remaining)
					throw new InvalidOperationException("Not enough space in the buffer.");

				if (count == 0)
					return 0;

				int read = 0;
				var pos = (_start + _used) % _buffer.Length;
				// In this case the free space runs without a break from pos up to _start, and
				// count fits because it is at most Remaining.
				if (_start > pos)
				{
					read = stream.Read(_buffer, pos, count);
				}
				else
				{
					var toRead = Math.Min(count, _buffer.Length - pos);
					read = stream.Read(_buffer, pos, toRead);
					// Returning here leaves _used unchanged.
					if (read == 0)
					{
						// end of stream
						return 0;
					}

					// Wraps to index 0 only when the tail segment was filled completely and more is
					// wanted. A short read ends this call.
					if (read == toRead && read < count)
					{
						count -= read;
						read += stream.Read(_buffer, 0, count);
					}
				}
				_used += read;
				return read;
			}
		}


		public void Write(byte[] buffer, int offset, int count)
		{
			lock(_sync)
			{
				if (count > Remaining)
					throw new InvalidOperationException("Not enough space in the buffer.");

				var pos = (_start + _used) % _buffer.Length;
				_used += count;

				var toEnd = _buffer.Length - pos;
				// Example: capacity 8, _start 5 and _used 2 give pos 7, and writing 3 bytes puts 1
				// byte at index 7 and 2 bytes at indexes 0 and 1.
				if (count <= toEnd)
				{
					Array.Copy(buffer, offset, _buffer, pos, count);
				}
				else {
					Array.Copy(buffer, offset, _buffer, pos, toEnd);
					Array.Copy(buffer, offset + toEnd, _buffer, 0, count - toEnd);
				}
			}
		}


		public int Read(byte[] buffer, int offset, int count)
		{
			lock(_sync)
			{
				// Asking for more than is stored returns only what is there, and an empty buffer
				// returns 0.
				count = Math.Min(count, _used);
				if (count == 0)
				{
					return 0;
				}

				var toEnd = _buffer.Length - _start;
				if (count <= toEnd) {
					Array.Copy(_buffer, _start, buffer, offset, count);
					_start = (_start + count) % _buffer.Length;
				} else {
					Array.Copy(_buffer, _start, buffer, offset, toEnd);
					// After the wrap, the new start equals the number of bytes taken from the
					// front of the array.
					_start = count - toEnd;
					Array.Copy(_buffer, 0, buffer, offset + toEnd, _start);
				}

				_used -= count;
				return count;
			}
		}


		private readonly byte[] _buffer;
		private int _start;
		private int _used;
		private readonly object _sync = new object();
	}
}
