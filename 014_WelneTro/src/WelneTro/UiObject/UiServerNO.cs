/*
 * Wraps a server number as a serializable value type that compares, hashes and prints as that int
 * alone; the value 0 is the empty server, which Empty, IsEmpty and an unset default(UiServerNO)
 * all share.
 */
namespace WelneTro.UiObject
{
    using System;

    /// <summary>
    /// The number of the server that owns an object; 0 is no server.
    /// </summary>
    [Serializable]
    public struct UiServerNO : IEquatable<UiServerNO>
    {
        private int m_nValue;

        public static readonly UiServerNO Empty = new UiServerNO(0);

        public UiServerNO(int value)
        {
            this.m_nValue = value;
        }

        public int Value
        {
            get { return this.m_nValue; }
        }

        public bool IsEmpty
        {
            get { return this.m_nValue == 0; }
        }

        public static bool operator ==(UiServerNO a, UiServerNO b)
        {
            return a.m_nValue == b.m_nValue;
        }

        public static bool operator !=(UiServerNO a, UiServerNO b)
        {
            return a.m_nValue != b.m_nValue;
        }

        public bool Equals(UiServerNO other)
        {
            return this.m_nValue == other.m_nValue;
        }

        public override bool Equals(object obj)
        {
            // Only a boxed UiServerNO can be equal; any other object, null included, gives false.
            return obj is UiServerNO && this.Equals((UiServerNO) obj);
        }

        public override int GetHashCode()
        {
            // The number itself is the hash, so equal numbers always hash alike.
            return this.m_nValue;
        }

        public override string ToString()
        {
            return this.m_nValue.ToString();
        }
    }
}
