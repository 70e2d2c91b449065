/*
 * Turns the raw mouse events of one WPF UIElement into higher-level gestures: click, double click,
 * right click, drag start, drag move, drag completed, draw, move and wheel steps, each exposed as
 * an event. The constructor subscribes its handlers to the element and DisposeCore unsubscribes
 * them, so an instance watches its element from construction until it is disposed. The left-button
 * handlers and OnUIElementMouseMove share state: the press time, press position, last known
 * position, last click time and the dragging flag. A press sets that state, moves read it to
 * decide on dragging, and the release reports the outcome and resets it. Button and hover flags
 * are published through NotifyPropertyChanged so that bindings can follow them.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace WelneTro.Theme.Helper
{
  public class MouseInput : DisposableModel
  {
    #region Public Members

    /// <summary>
    /// Every event here uses this lock-free accessor: read the current delegate, build a combined
    /// copy, and publish it with Interlocked.CompareExchange only if the field still holds the
    /// value that was read. If another thread swapped in a new delegate in the meantime, the loop
    /// retries with that value, so concurrent subscriptions are not lost.
    /// </summary>
    public event EventHandler<MouseInputEventArgs> Click
    {
      add
      {
        EventHandler<MouseInputEventArgs> handler;
        EventHandler<MouseInputEventArgs> compareHandler = evClick;
        do
        {
          handler = compareHandler;
          EventHandler<MouseInputEventArgs> newHandler = (EventHandler<MouseInputEventArgs>)Delegate.Combine(handler, value);
          compareHandler = System.Threading.Interlocked.CompareExchange(ref evClick, newHandler, handler);
        }
        while (compareHandler != handler);
      }

      // Delegate.Remove returns the original list when the handler is not subscribed, so removing
      // an unknown handler stores the same delegate again and the loop ends after one pass.
      remove
      {
        EventHandler<MouseInputEventArgs> handler;
        EventHandler<MouseInputEventArgs> compareHandler = evClick;
        do
        {
          handler = compareHandler;
          EventHandler<MouseInputEventArgs> newHandler = (EventHandler<MouseInputEventArgs>)Delegate.Remove(handler, value);
          compareHandler = System.Threading.Interlocked.CompareExchange(ref evClick, newHandler, handler);
        }
        while (compareHandler != handler);
      }
    }
    /// <summary>
    /// Starting with a no-op lambda means the field is never null while subscribers come and go, so
    /// RaiseClick and the other raisers call it without a null check. Outside code cannot remove
    /// this lambda because it has no reference to it.
    /// </summary>
    private EventHandler<MouseInputEventArgs> evClick = (sender, args) => { };

    public event EventHandler<MouseInputEventArgs> DoubleClick
    {
      add
      {
        EventHandler<MouseInputEventArgs> handler;
        EventHandler<MouseInputEventArgs> compareHandler = evDoubleClick;
        do
        {
          handler = compareHandler;
          EventHandler<MouseInputEventArgs> newHandler = (EventHandler<MouseInputEventArgs>)Delegate.Combine(handler, value);
          compareHandler = System.Threading.Interlocked.CompareExchange(ref evDoubleClick, newHandler, handler);
        }
        while (compareHandler != handler);
      }
      remove
      {
        EventHandler<MouseInputEventArgs> handler;
        EventHandler<MouseInputEventArgs> compareHandler = evDoubleClick;
        do
        {
          handler = compareHandler;
          EventHandler<MouseInputEventArgs> newHandler = (EventHandler<MouseInputEventArgs>)Delegate.Remove(handler, value);
          compareHandler = System.Threading.Interlocked.CompareExchange(ref evDoubleClick, newHandler, handler);
        }
        while (compareHandler != handler);
      }
    }
    private EventHandler<MouseInputEventArgs> evDoubleClick = (sender, args) => { };

    /// <summary>
    /// Raised on left release when a drag was in progress, with the press position and the total
    /// offset and time since the press.
    /// </summary>
    public event EventHandler<MouseInputEventArgs> DragCompleted
    {
      add
      {
        EventHandler<MouseInputEventArgs> handler;
        EventHandler<MouseInputEventArgs> compareHandler = evDragCompleted;
        do
        {
          handler = compareHandler;
          EventHandler<MouseInputEventArgs> newHandler = (EventHandler<MouseInputEventArgs>)Delegate.Combine(handler, value);
          compareHandler = System.Threading.Interlocked.CompareExchange(ref evDragCompleted, newHandler, handler);
        }
        while (compareHandler != handler);
      }
      remove
      {
        EventHandler<MouseInputEventArgs> handler;
        EventHandler<MouseInputEventArgs> compareHandler = evDragCompleted;
        do
        {
          handler = compareHandler;
          EventHandler<MouseInputEventArgs> newHandler = (EventHandler<MouseInputEventArgs>)Delegate.Remove(handler, value);
          compareHandler = System.Threading.Interlocked.CompareExchange(ref evDragCompleted, newHandler, handler);
        }
        while (compareHandler != handler);
      }
    }
    private EventHandler<MouseInputEventArgs> evDragCompleted = (sender, args) => { };

    /// <summary>
    /// Raised on each mouse move after the drag threshold has been crossed, always relative to the
    /// press position rather than the previous move.
    /// </summary>
    public event EventHandler<MouseInputEventArgs> DragMove
    {
      add
      {
        EventHandler<MouseInputEventArgs> handler;
        EventHandler<MouseInputEventArgs> compareHandler = evDragMove;
        do
        {
          handler = compareHandler;
          EventHandler<MouseInputEventArgs> newHandler = (EventHandler<MouseInputEventArgs>)Delegate.Combine(handler, value);
          compareHandler = System.Threading.Interlocked.CompareExchange(ref evDragMove, newHandler, handler);
        }
        while (compareHandler != handler);
      }
      remove
      {
        EventHandler<MouseInputEventArgs> handler;
        EventHandler<MouseInputEventArgs> compareHandler = evDragMove;
        do
        {
          handler = compareHandler;
          EventHandler<MouseInputEventArgs> newHandler = (EventHandler<MouseInputEventArgs>)Delegate.Remove(handler, value);
          compareHandler = System.Threading.Interlocked.CompareExchange(ref evDragMove, newHandler, handler);
        }
        while (compareHandler != handler);
      }
    }
    private EventHandler<MouseInputEventArgs> evDragMove = (sender, args) => { };

    /// <summary>
    /// Raised once per press, on the first move whose offset from the press point goes beyond
    /// either minimum drag distance.
    /// </summary>
    public event EventHandler<MouseInputEventArgs> DragStart
    {
      add
      {
        EventHandler<MouseInputEventArgs> handler;
        EventHandler<MouseInputEventArgs> compareHandler = evDragStart;
        do
        {
          handler = compareHandler;
          EventHandler<MouseInputEventArgs> newHandler = (EventHandler<MouseInputEventArgs>)Delegate.Combine(handler, value);
          compareHandler = System.Threading.Interlocked.CompareExchange(ref evDragStart, newHandler, handler);
        }
        while (compareHandler != handler);
      }
      remove
      {
        EventHandler<MouseInputEventArgs> handler;
        EventHandler<MouseInputEventArgs> compareHandler = evDragStart;
        do
        {
          handler = compareHandler;
          EventHandler<MouseInputEventArgs> newHandler = (EventHandler<MouseInputEventArgs>)Delegate.Remove(handler, value);
          compareHandler = System.Threading.Interlocked.CompareExchange(ref evDragStart, newHandler, handler);
        }
        while (compareHandler != handler);
      }
    }
    private EventHandler<MouseInputEventArgs> evDragStart = (sender, args) => { };

    /// <summary>
    /// Raised on every move while the left button is down, whether or not a drag has started,
    /// carrying the step from the previous move.
    /// </summary>
    public event EventHandler<MouseInputEventArgs> Draw
    {
      add
      {
        EventHandler<MouseInputEventArgs> handler;
        EventHandler<MouseInputEventArgs> compareHandler = evDraw;
        do
        {
          handler = compareHandler;
          EventHandler<MouseInputEventArgs> newHandler = (EventHandler<MouseInputEventArgs>)Delegate.Combine(handler, value);
          compareHandler = System.Threading.Interlocked.CompareExchange(ref evDraw, newHandler, handler);
        }
        while (compareHandler != handler);
      }
      remove
      {
        EventHandler<MouseInputEventArgs> handler;
        EventHandler<MouseInputEventArgs> compareHandler = evDraw;
        do
        {
          handler = compareHandler;
          EventHandler<MouseInputEventArgs> newHandler = (EventHandler<MouseInputEventArgs>)Delegate.Remove(handler, value);
          compareHandler = System.Threading.Interlocked.CompareExchange(ref evDraw, newHandler, handler);
        }
        while (compareHandler != handler);
      }
    }
    private EventHandler<MouseInputEventArgs> evDraw = (sender, args) => { };

    public event EventHandler<MouseInputEventArgs> Hold
    {
      add
      {
        EventHandler<MouseInputEventArgs> handler;
        EventHandler<MouseInputEventArgs> compareHandler = evHold;
        do
        {
          handler = compareHandler;
          EventHandler<MouseInputEventArgs> newHandler = (EventHandler<MouseInputEventArgs>)Delegate.Combine(handler, value);
          compareHandler = System.Threading.Interlocked.CompareExchange(ref evHold, newHandler, handler);
        }
        while (compareHandler != handler);
      }
      remove
      {
        EventHandler<MouseInputEventArgs> handler;
        EventHandler<MouseInputEventArgs> compareHandler = evHold;
        do
        {
          handler = compareHandler;
          EventHandler<MouseInputEventArgs> newHandler = (EventHandler<MouseInputEventArgs>)Delegate.Remove(handler, value);
          compareHandler = System.Threading.Interlocked.CompareExchange(ref evHold, newHandler, handler);
        }
        while (compareHandler != handler);
      }
    }
    private EventHandler<MouseInputEventArgs> evHold = (sender, args) => { };

    /// <summary>
    /// Raised on every mouse move over the element, or while it has captured the mouse, with the
    /// previous position and the step taken since then.
    /// </summary>
    public event EventHandler<MouseInputEventArgs> Move
    {
      add
      {
        EventHandler<MouseInputEventArgs> handler;
        EventHandler<MouseInputEventArgs> compareHandler = evMove;
        do
        {
          handler = compareHandler;
          EventHandler<MouseInputEventArgs> newHandler = (EventHandler<MouseInputEventArgs>)Delegate.Combine(handler, value);
          compareHandler = System.Threading.Interlocked.CompareExchange(ref evMove, newHandler, handler);
        }
        while (compareHandler != handler);
      }
      remove
      {
        EventHandler<MouseInputEventArgs> handler;
        EventHandler<MouseInputEventArgs> compareHandler = evMove;
        do
        {
          handler = compareHandler;
          EventHandler<MouseInputEventArgs> newHandler = (EventHandler<MouseInputEventArgs>)Delegate.Remove(handler, value);
          compareHandler = System.Threading.Interlocked.CompareExchange(ref evMove, newHandler, handler);
        }
        while (compareHandler != handler);
      }
    }
    private EventHandler<MouseInputEventArgs> evMove = (sender, args) => { };

    /// <summary>
    /// Raised on right release only when the right press was also seen by this element.
    /// </summary>
    public event EventHandler<MouseInputEventArgs> RightClick
    {
      add
      {
        EventHandler<MouseInputEventArgs> handler;
        EventHandler<MouseInputEventArgs> compareHandler = evRightClick;
        do
        {
          handler = compareHandler;
          EventHandler<MouseInputEventArgs> newHandler = (EventHandler<MouseInputEventArgs>)Delegate.Combine(handler, value);
          compareHandler = System.Threading.Interlocked.CompareExchange(ref evRightClick, newHandler, handler);
        }
        while (compareHandler != handler);
      }
      remove
      {
        EventHandler<MouseInputEventArgs> handler;
        EventHandler<MouseInputEventArgs> compareHandler = evRightClick;
        do
        {
          handler = compareHandler;
          EventHandler<MouseInputEventArgs> newHandler = (EventHandler<MouseInputEventArgs>)Delegate.Remove(handler, value);
          compareHandler = System.Threading.Interlocked.CompareExchange(ref evRightClick, newHandler, handler);
        }
        while (compareHandler != handler);
      }
    }
    private EventHandler<MouseInputEventArgs> evRightClick = (sender, args) => { };

    /// <summary>
    /// Carries the wheel delta from MouseWheelEventArgs as the data value. In WPF it is positive
    /// when the wheel turns away from the user, usually in steps of 120 per notch.
    /// </summary>
    public event EventHandler<DataEventArgs<MouseInput, int>> WheelMove
    {
      add
      {
        EventHandler<DataEventArgs<MouseInput, int>> handler;
        EventHandler<DataEventArgs<MouseInput, int>> compareHandler = evWheelMove;
        do
        {
          handler = compareHandler;
          EventHandler<DataEventArgs<MouseInput, int>> newHandler = (EventHandler<DataEventArgs<MouseInput, int>>)Delegate.Combine(handler, value);
          compareHandler = System.Threading.Interlocked.CompareExchange(ref evWheelMove, newHandler, handler);
        }
        while (compareHandler != handler);
      }
      remove
      {
        EventHandler<DataEventArgs<MouseInput, int>> handler;
        EventHandler<DataEventArgs<MouseInput, int>> compareHandler = evWheelMove;
        do
        {
          handler = compareHandler;
          EventHandler<DataEventArgs<MouseInput, int>> newHandler = (EventHandler<DataEventArgs<MouseInput, int>>)Delegate.Remove(handler, value);
          compareHandler = System.Threading.Interlocked.CompareExchange(ref evWheelMove, newHandler, handler);
        }
        while (compareHandler != handler);
      }
    }
    private EventHandler<DataEventArgs<MouseInput, int>> evWheelMove = (sender, args) => { };

    /// <summary>
    /// Defaults: a drag needs more than 4 units of movement on either axis, a second release within
    /// 500 ms counts as a double click, and the hold threshold is 2 seconds.
    /// </summary>
    public MouseInput(UIElement element)
      : this(element,
             minimumHorizontalDragDistance: 4,
             minimumVerticalDragDistance: 4,
             doubleClickThreshold: new TimeSpan(0, 0, 0, 0, 500),
             holdThreshold: new TimeSpan(0, 0, 2))
    {
    }

    /// <summary>
    /// The element must not be null, because its events are subscribed here straight away. From
    /// this point the element's event lists hold references back to this instance until it is
    /// disposed.
    /// </summary>
    public MouseInput(UIElement element,
                      double minimumHorizontalDragDistance,
                      double minimumVerticalDragDistance,
                      TimeSpan doubleClickThreshold,
                      TimeSpan holdThreshold)
      : base(null)
    {
      this.UIElement = element;
      this.MinimumHorizontalDragDistance = minimumHorizontalDragDistance;
      this.MinimumVerticalDragDistance = minimumVerticalDragDistance;
      this.DoubleClickThreshold = doubleClickThreshold;
      this.HoldThreshold = holdThreshold;
      // With LastClick at DateTime.MinValue, the first release is always far outside
      // DoubleClickThreshold, so the first click is always reported as a single click.
      this.LastClick = DateTime.MinValue;

      this.UIElement.MouseEnter += new MouseEventHandler(OnUIElementMouseEnter);
      this.UIElement.MouseLeave += new MouseEventHandler(OnUIElementMouseLeave);
      this.UIElement.MouseLeftButtonDown += new MouseButtonEventHandler(OnUIElementMouseLeftButtonDown);
      this.UIElement.MouseLeftButtonUp += new MouseButtonEventHandler(OnUIElementMouseLeftButtonUp);
      this.UIElement.MouseMove += new MouseEventHandler(OnUIElementMouseMove);
      this.UIElement.MouseRightButtonDown += new MouseButtonEventHandler(OnUIElementMouseRightButtonDown);
      this.UIElement.MouseRightButtonUp += new MouseButtonEventHandler(OnUIElementMouseRightButtonUp);
      this.UIElement.MouseWheel += new MouseWheelEventHandler(OnUIElementMouseWheel);
    }

    /// <summary>
    /// The handlers are removed with new delegate instances. This works because delegate equality
    /// compares target and method, not identity. Unsubscribing only happens on explicit disposal,
    /// not from a finalizer, because the element is a managed object.
    /// </summary>
    protected override void DisposeCore(bool disposing)
    {
      if (disposing)
      {
        this.UIElement.MouseEnter -= new MouseEventHandler(OnUIElementMouseEnter);
        this.UIElement.MouseLeave -= new MouseEventHandler(OnUIElementMouseLeave);
        this.UIElement.MouseLeftButtonDown -= new MouseButtonEventHandler(OnUIElementMouseLeftButtonDown);
        this.UIElement.MouseLeftButtonUp -= new MouseButtonEventHandler(OnUIElementMouseLeftButtonUp);
        this.UIElement.MouseMove -= new MouseEventHandler(OnUIElementMouseMove);
        this.UIElement.MouseRightButtonDown -= new MouseButtonEventHandler(OnUIElementMouseRightButtonDown);
        this.UIElement.MouseRightButtonUp -= new MouseButtonEventHandler(OnUIElementMouseRightButtonUp);
        this.UIElement.MouseWheel -= new MouseWheelEventHandler(OnUIElementMouseWheel);
      }
      base.DisposeCore(disposing);
    }

    /// <summary>
    /// Compared against the absolute horizontal offset from the press point. A drag starts only
    /// when the offset is strictly greater than this value.
    /// </summary>
    public double MinimumHorizontalDragDistance
    {
      get { return this.m_MinimumHorizontalDragDistance; }
      private set { this.m_MinimumHorizontalDragDistance = value; }
    }
    private double m_MinimumHorizontalDragDistance;

    public double MinimumVerticalDragDistance
    {
      get { return this.m_MinimumVerticalDragDistance; }
      private set { this.m_MinimumVerticalDragDistance = value; }
    }
    private double m_MinimumVerticalDragDistance;

    /// <summary>
    /// A release counts as a double click when the time since the previous left release is strictly
    /// less than this span.
    /// </summary>
    public TimeSpan DoubleClickThreshold
    {
      get { return this.m_DoubleClickThreshold; }
      private set { this.m_DoubleClickThreshold = value; }
    }
    private TimeSpan m_DoubleClickThreshold;

    public TimeSpan HoldThreshold
    {
      get { return this.m_HoldThreshold; }
      private set { this.m_HoldThreshold = value; }
    }
    private TimeSpan m_HoldThreshold;

    /// <summary>
    /// Scales a point in element coordinates to fractions of the element's actual size. For a 200
    /// by 100 element, (50, 25) becomes (0.25, 0.25). Points outside the element give values below
    /// 0 or above 1. Returns null when the element is not a FrameworkElement or has not been laid
    /// out yet (zero width or height), which also avoids dividing by zero.
    /// </summary>
    public Point? GetRelativePosition(Point position)
    {
      var uiElement = this.UIElement as FrameworkElement;
      if (uiElement != null && uiElement.ActualWidth > 0 && uiElement.ActualHeight > 0)
        return new Point(position.X / uiElement.ActualWidth, position.Y / uiElement.ActualHeight);
      else
        return null;
    }

    /// <summary>
    /// True from the move that crosses the drag threshold until the next left release. Changes are
    /// announced through NotifyPropertyChanged.
    /// </summary>
    public bool IsDragging
    {
      get { return this.m_IsDragging; }
      private set { this.m_IsDragging = value; }
    }
    private bool m_IsDragging;

    public bool IsLeftMouseButtonDown
    {
      get { return this.m_IsLeftMouseButtonDown; }
      private set { this.m_IsLeftMouseButtonDown = value; }
    }
    private bool m_IsLeftMouseButtonDown;

    public bool IsMouseOver
    {
      get { return this.m_IsMouseOver; }
      private set { this.m_IsMouseOver = value; }
    }
    private bool m_IsMouseOver;

    /// <summary>
    /// Computed on every read from LastKnownMousePosition, so it follows both the mouse and any
    /// later change to the element's size.
    /// </summary>
    public Point? LastKnownRelativeMousePosition
    {
      get { return GetRelativePosition(this.LastKnownMousePosition); }
    }

    /// <summary>
    /// In element coordinates and updated on every move. Before the first move it is (0, 0), so the
    /// first Move and Draw events measure their step from the origin.
    /// </summary>
    public Point LastKnownMousePosition
    {
      get { return this.m_LastKnownMousePosition; }
      private set { this.m_LastKnownMousePosition = value; }
    }
    private Point m_LastKnownMousePosition;

    public bool IsRightMouseButtonDown
    {
      get { return this.m_IsRightMouseButtonDown; }
      private set { this.m_IsRightMouseButtonDown = value; }
    }
    private bool m_IsRightMouseButtonDown;

    public UIElement UIElement
    {
      get { return this.m_UIElement; }
      private set { this.m_UIElement = value; }
    }
    private UIElement m_UIElement;

    #endregion Public Members

    #region Protected Members

    /// <summary>
    /// Click, DoubleClick, RightClick and Hold carry Movement.Zero because they describe a single
    /// point rather than a motion.
    /// </summary>
    protected virtual void RaiseClick(Point position)
    {
      evClick(this, new MouseInputEventArgs(this, position, Movement.Zero));
    }

    protected virtual void RaiseDoubleClick(Point position)
    {
      evDoubleClick(this, new MouseInputEventArgs(this, position, Movement.Zero));
    }

    /// <summary>
    /// The position passed is where the drag began, not where it ended. The end point is the start
    /// plus the movement offset.
    /// </summary>
    protected virtual void RaiseDragCompleted(Point startingPosition, Movement movement)
    {
      evDragCompleted(this, new MouseInputEventArgs(this, startingPosition, movement));
    }

    protected virtual void RaiseDragMove(Point startingPosition, Movement movement)
    {
      evDragMove(this, new MouseInputEventArgs(this, startingPosition, movement));
    }

    protected virtual void RaiseDragStart(Point startingPosition, Movement movement)
    {
      evDragStart(this, new MouseInputEventArgs(this, startingPosition, movement));
    }

    /// <summary>
    /// Move and Draw pass the position before the move. A handler gets the new position by adding
    /// the movement's offset.
    /// </summary>
    protected virtual void RaiseDraw(Point lastPosition, Movement movement)
    {
      evDraw(this, new MouseInputEventArgs(this, lastPosition, movement));
    }

    protected virtual void RaiseHold(Point position)
    {
      evHold(this, new MouseInputEventArgs(this, position, Movement.Zero));
    }

    protected virtual void RaiseMove(Point lastPosition, Movement movement)
    {
      evMove(this, new MouseInputEventArgs(this, lastPosition, movement));
    }

    protected virtual void RaiseRightClick(Point position)
    {
      evRightClick(this, new MouseInputEventArgs(this, position, Movement.Zero));
    }

    protected virtual void RaiseWheelMove(int delta)
    {
      evWheelMove(this, new DataEventArgs<MouseInput, int>(this, delta));
    }

    protected void OnUIElementMouseEnter(object sender, MouseEventArgs e)
    {
      this.IsMouseOver = true;
      NotifyPropertyChanged(() => this.IsMouseOver);
    }

    protected void OnUIElementMouseLeave(object sender, MouseEventArgs e)
    {
      this.IsMouseOver = false;
      NotifyPropertyChanged(() => this.IsMouseOver);
    }

    /// <summary>
    /// Capturing the mouse keeps the release and further moves coming to this element even after
    /// the pointer leaves its bounds, so the release that ends the gesture is not missed.
    /// </summary>
    protected void OnUIElementMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // mark the UIElement and capture the mouse presses even if the mouse leaves the control bounds
      this.UIElement.CaptureMouse();

      // manage the left mouse state
      this.IsLeftMouseButtonDown = true;
      NotifyPropertyChanged(() => this.IsLeftMouseButtonDown);
      // The press time is the origin for the durations of DragStart, DragMove and DragCompleted.
      this.LastLeftMouseButtonDown = DateTime.Now;
      // The press point is the origin that drag offsets and the drag threshold are measured from.
      this.LeftMouseButtonDownPosition = e.GetPosition(this.UIElement);

      // Each press gets a fresh identifier, which the release clears to null, so it marks a single
      // press.
      var guid = Guid.NewGuid();
      this.HoldIdentifier = guid;
    }

    protected void OnUIElementMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      // A release without a matching press seen by this element, for example after a press
      // elsewhere, raises nothing and only resets the state below.
      if (this.IsLeftMouseButtonDown)
      {
        // determine whether this was a double click
        if (!this.DisableClickEvents)
        {
          // LastClick is updated on every left release, so the gap is measured from the previous
          // release. With the 500 ms default, a release 300 ms after the last one raises
          // DoubleClick, while one 600 ms after raises Click. A third quick release also raises
          // DoubleClick. The click check runs before the drag check, so releasing after a drag
          // raises Click or DoubleClick before DragCompleted.
          if (DateTime.Now - this.LastClick < this.DoubleClickThreshold)
          {
            this.RaiseDoubleClick(e.GetPosition(this.UIElement));
          }
          else
          {
            this.RaiseClick(e.GetPosition(this.UIElement));
          }
        }

        // track the last time for a double click
        this.LastClick = DateTime.Now;

        // manage the dragging state
        if (this.IsDragging)
        {
          // The flag is cleared before DragCompleted is raised, so handlers of that event already
          // see IsDragging as false.
          this.IsDragging = false;
          NotifyPropertyChanged(() => this.IsDragging);
          Point endPosition = e.GetPosition(this.UIElement);
          // The total drag offset runs from the press point to the release point. A press at (10,
          // 10) and a release at (60, 40) give (50, 30).
          Vector totalOffset = new Vector(endPosition.X - this.LeftMouseButtonDownPosition.X,
                                          endPosition.Y - this.LeftMouseButtonDownPosition.Y);
          Movement movement = new Movement(totalOffset,
                                           DateTime.Now - this.LastLeftMouseButtonDown);
          this.RaiseDragCompleted(this.LeftMouseButtonDownPosition, movement);
        }
      }

      // reset everything
      this.DisableClickEvents = false;
      // Reset on every release, whether or not a press was seen, so the next gesture starts from a
      // clean state. The press position goes back to (0, 0).
      this.HoldIdentifier = null;
      this.IsLeftMouseButtonDown = false;
      NotifyPropertyChanged(() => this.IsLeftMouseButtonDown);
      this.LeftMouseButtonDownPosition = new Point();

      // This releases the capture taken on the press, so the mouse can interact with other
      // elements again.
      this.UIElement.ReleaseMouseCapture();
    }

    protected void OnUIElementMouseMove(object sender, MouseEventArgs e)
    {
      // The new position in element coordinates, used both for the step from the last move and for
      // the offset from the press point.
      var movementArea = e.GetPosition(this.UIElement);
      var lastMouseMoveOffset = new Vector(movementArea.X - this.LastKnownMousePosition.X,
                                           movementArea.Y - this.LastKnownMousePosition.Y);
      // Before the first move, LastMouseMove still holds DateTime's default value, so the duration
      // of that first step is very large.
      var lastMouseMove = new Movement(lastMouseMoveOffset, DateTime.Now - this.LastMouseMove);

      // raise the move event
      this.RaiseMove(this.LastKnownMousePosition, lastMouseMove);

      // raise the draw event if the left mouse button is down
      if (this.IsLeftMouseButtonDown)
        this.RaiseDraw(this.LastKnownMousePosition, lastMouseMove);

      // manage the last known mouse position
      this.LastKnownMousePosition = e.GetPosition(this.UIElement);
      // The position and time are stored after Move and Draw are raised, so those events describe
      // the step just taken and the next move is measured from here.
      this.LastMouseMove = DateTime.Now;

      // manage the dragging state
      if (this.IsLeftMouseButtonDown)
      {
        // The offset is measured from the press point, not from the last move, so a slow drag
        // still crosses the threshold once its total distance is large enough.
        var containingAreaMoved = new Vector(movementArea.X - this.LeftMouseButtonDownPosition.X,
                                             movementArea.Y - this.LeftMouseButtonDownPosition.Y);
        var movement = new Movement(containingAreaMoved, DateTime.Now - this.LastLeftMouseButtonDown);

        if (this.IsDragging)
        {
          this.RaiseDragMove(this.LeftMouseButtonDownPosition, movement);
        }
        else
        {
          // Either axis alone can start a drag. With the 4-unit default and a press at (10, 10),
          // moving to (13, 15) gives offsets of 3 and 5, and 5 > 4 starts the drag. Moving to (14,
          // 14) gives 4 and 4, which is not beyond either limit.
          if (Math.Abs(containingAreaMoved.X) > this.MinimumHorizontalDragDistance
            || Math.Abs(containingAreaMoved.Y) > this.MinimumVerticalDragDistance)
          {
            // Setting the flag before DragStart is raised means later moves go to the DragMove
            // branch, so DragStart fires once per press.
            this.IsDragging = true;
            NotifyPropertyChanged(() => this.IsDragging);
            this.RaiseDragStart(this.LeftMouseButtonDownPosition, movement);
          }
        }
      }
    }

    /// <summary>
    /// The mouse is not captured for the right button, so a right release outside the element is
    /// not seen and the flag stays set until a later right release over the element.
    /// </summary>
    protected void OnUIElementMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      this.IsRightMouseButtonDown = true;
      NotifyPropertyChanged(() => this.IsRightMouseButtonDown);
    }

    protected void OnUIElementMouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
      // This check makes RightClick need both the press and the release on this element.
      if (this.IsRightMouseButtonDown)
      {
        this.RaiseRightClick(e.GetPosition(this.UIElement));
        this.IsRightMouseButtonDown = false;
        NotifyPropertyChanged(() => this.IsRightMouseButtonDown);
      }
    }

    protected void OnUIElementMouseWheel(object sender, MouseWheelEventArgs e)
    {
      this.RaiseWheelMove(e.Delta);
    }

    /// <summary>
    /// The time of the previous left release, compared against DoubleClickThreshold.
    /// </summary>
    private DateTime LastClick
    {
      get { return this.m_LastClick; }
      set { this.m_LastClick = value; }
    }
    private DateTime m_LastClick;

    private DateTime LastLeftMouseButtonDown
    {
      get { return this.m_LastLeftMouseButtonDown; }
      set { this.m_LastLeftMouseButtonDown = value; }
    }
    private DateTime m_LastLeftMouseButtonDown;

    /// <summary>
    /// The time of the previous mouse move, used to work out the duration of each Move and Draw
    /// step.
    /// </summary>
    private DateTime LastMouseMove
    {
      get { return this.m_LastMouseMove; }
      set { this.m_LastMouseMove = value; }
    }
    private DateTime m_LastMouseMove;

    private Point LeftMouseButtonDownPosition
    {
      get { return this.m_LeftMouseButtonDownPosition; }
      set { this.m_LeftMouseButtonDownPosition = value; }
    }
    private Point m_LeftMouseButtonDownPosition;

    /// <summary>
    /// While set, the release skips raising Click and DoubleClick. It is cleared on every left
    /// release.
    /// </summary>
    private bool DisableClickEvents
    {
      get { return this.m_bDisableClickEvents; }
      set { this.m_bDisableClickEvents = value; }
    }
    private bool m_bDisableClickEvents;

    /// <summary>
    /// Holds an identifier only between a left press and its release, otherwise null.
    /// </summary>
    private Guid? HoldIdentifier
    {
      get { return this.m_HoldIdentifier; }
      set { this.m_HoldIdentifier = value; }
    }
    private Guid? m_HoldIdentifier;

    #endregion Protected Members
  }
}
