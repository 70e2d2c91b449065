using System;
using System.Windows;

namespace WelneTro.Theme.Helper
{
	/// <summary>
	/// A base class for classes that need a <see cref="System.IDisposable"/> destructer.
	/// </summary>
	public abstract class DisposableModel : Model, IDisposable
	{
		private Boolean m_IsDisposed;

		/// <summary>
		/// Gets whether this object has been disposed.
		/// </summary>
		public Boolean IsDisposed
		{
			get
			{
				return this.m_IsDisposed;
			}
			private set
			{
				this.m_IsDisposed = value;
			}
		}

		/// <summary>
		/// Occurs when the object has been fully disposed.
		/// </summary>
		public event EventHandler Disposed;

		/// <summary>
		/// Occurs when the object is in the process of being disposed.
		/// </summary>
		/// <remarks>Children created with this object as their parent subscribe to this event and are disposed
		/// together with it.</remarks>
		public event EventHandler Disposing;

		/// <summary>
		/// Initializes a new instance of the <see cref="DisposableModel"/> class.
		/// </summary>
		/// <param name="parent">A <see cref="DisposableModel"/> parent of this object.  When the parent is disposed, this object will be automatically
		/// disposed too. This parameter may be null to indicate no parent.</param>
		public DisposableModel(DisposableModel parent)
		{
			// Empty handlers let the Raise methods invoke the events without null checks.
			this.Disposing = new EventHandler(delegate { });
			this.Disposed = new EventHandler(delegate { });

			if (parent != null)
				parent.Disposing += (s, e) => this.Dispose();
		}

		/// <summary>
		/// Disposes this object.
		/// </summary>
		public void Dispose()
		{
			if (this.IsDisposed)
				return;

			// Disposing is raised first so that subscribed children are disposed before this
			// object's cleanup.
			this.RaiseDisposing();
			this.DisposeCore(true);
			// The finalizer is suppressed after cleanup, so DisposeCore(false) never runs for a
			// disposed object.
			GC.SuppressFinalize(this);
			// IsDisposed becomes true only after cleanup, so it stays false while DisposeCore
			// runs.
			this.IsDisposed = true;
			this.RaiseDisposed();
		}

		/// <summary>
		/// Disposes this object.
		/// </summary>
		/// <param name="disposing">A boolean flag indicating whether this object is actually permanently being disposed.
		/// True indicates that this object is, false indicates that this object is being disposed but will possibly be reused.
		/// For example, if you use an object pool, you may want to do some light work to release the object back into the pool.</param>
		protected virtual void DisposeCore(Boolean disposing)
		{
		}

		/// <summary>
		/// Finalizes this object.
		/// </summary>
		~DisposableModel()
		{
			// Runs on the finalizer thread; no events are raised here, and IsDisposed stays false.
			this.DisposeCore(false);
		}

		/// <summary>
		/// Raises the <see cref="Disposed"/> event.
		/// </summary>
		protected virtual void RaiseDisposed()
		{
			this.Disposed(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the <see cref="Disposing"/> event.
		/// </summary>
		protected virtual void RaiseDisposing()
		{
			this.Disposing(this, EventArgs.Empty);
		}
	}
}
