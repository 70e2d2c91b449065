/*
 * Holds a 2-D displacement with the time it took, and derives its angle, four-way direction and
 * speeds from those two values, which are set only in the constructor.
 */
using System;
using System.Windows;

namespace WelneTro.Theme.Helper
{
	public class Movement
	{
		/// <summary>
		/// Zero vector over zero time, so both speeds compute 0/0, which is NaN.
		/// </summary>
		public static readonly Movement Zero = new Movement(new Vector(), TimeSpan.Zero);

		#region Public Methods

		public Movement(Vector vector, TimeSpan duration)
		{
			Vector = vector;
			Duration = duration;
		}


		#endregion

		#region Public Properties

		public double Angle
		{
			get { return Math.Atan2(Vector.Y, Vector.X); }
		}

		public Direction Direction
		{
			get
			{
				const double piFourth = Math.PI / 4;

				// Atan2 yields -π to π and WPF's Y grows downward, so (0,-5) gives -π/2 and is Up,
				// (3,0) and the zero vector give 0 and are Right, and the span around ±π falls
				// through to Left.
				if (Angle >= -3 * piFourth && Angle < -1 * piFourth) return Direction.Up;
				if (Angle >= -1 * piFourth && Angle < piFourth) return Direction.Right;
				if (Angle >= piFourth && Angle < 3 * piFourth) return Direction.Down;

				return Direction.Left;
			}
		}

		private TimeSpan m_Duration;
		/// <summary>
		/// Gets the duration.
		/// </summary>
		/// <value>The duration.</value>
		public TimeSpan Duration
		{
			get { return m_Duration; }
			private set { m_Duration = value; }
		}

		public double SpeedPerMillisecond
		{
			get { return Vector.Length / Duration.TotalMilliseconds; }
		}

		public double SpeedPerSecond
		{
			get { return Vector.Length / Duration.TotalSeconds; }
		}

		private Vector m_Vector;
		/// <summary>
		/// Gets the vector.
		/// </summary>
		/// <value>The vector.</value>
		public Vector Vector
		{
			get { return m_Vector; }
			private set { m_Vector = value; }
		}

		#endregion
	}
}
