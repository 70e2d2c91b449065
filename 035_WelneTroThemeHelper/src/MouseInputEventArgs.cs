using System.Windows;

namespace WelneTro.Theme.Helper
{
	/// <summary>
	/// Event data for a mouse gesture on a MouseInput source: where it started and how far and how
	/// long it moved.
	/// </summary>
	public class MouseInputEventArgs : SourceEventArgs<MouseInput>
	{
		#region Public Methods

		public MouseInputEventArgs(MouseInput mouseInput, Point startingPosition)
			: this(mouseInput, startingPosition, Movement.Zero)
		{ }

		public MouseInputEventArgs(MouseInput mouseInput, Point startingPosition, Movement movement)
			: base(mouseInput)
		{
			StartingPosition = startingPosition;
			Movement = movement;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Start plus movement vector; with Movement.Zero this equals StartingPosition.
		/// </summary>
		public Point EndingPosition
		{
			get { return new Point(StartingPosition.X + Movement.Vector.X, StartingPosition.Y + Movement.Vector.Y); }
		}

		private Movement m_Movement;
		/// <summary>
		/// Gets the movement.
		/// </summary>
		/// <value>The movement.</value>
		public Movement Movement
		{
			get { return m_Movement; }
			private set { m_Movement = value; }
		}

		/// <summary>
		/// Gets the ending position relative to the source.
		/// </summary>
		/// <value>The relative ending position.</value>
		public Point? RelativeEndingPosition
		{
			// Null when the source cannot map the point, so callers must check before using Value.
			get { return Source.GetRelativePosition(EndingPosition); }
		}

		public Point? RelativeStartingPosition
		{
			get { return Source.GetRelativePosition(StartingPosition); }
		}

		private Point m_StartingPosition;
		/// <summary>
		/// Gets the starting position.
		/// </summary>
		/// <value>The starting position.</value>
		public Point StartingPosition
		{
			get { return m_StartingPosition; }
			private set { m_StartingPosition = value; }
		}

		#endregion
	}
}
