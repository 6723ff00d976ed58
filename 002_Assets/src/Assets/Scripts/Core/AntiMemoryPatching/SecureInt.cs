/*
 * Stores an int XORed with a random mask that Set redraws on every call, and Get XORs it back: 5
 * with mask 3 is stored as 6 and read as 5.
 */
using System;

namespace Assets.Scripts.Core.AntiMemoryPatching
{
	// ReSharper disable once InconsistentNaming
	public class SecureInt
	{
		private readonly Random _rnd;

		public SecureInt()
		{
			_rnd = new Random();
		}

		public SecureInt(int value)
		{
			_rnd = new Random();
			Set(value);
		}

		private int _value;
		private int _mask;

		public int Get()
		{
			return _value ^ _mask;
		}

		public void Set(int value)
		{
			_mask = _rnd.Next();
			_value = value ^ _mask;
		}
	}
}
