// Stands in for the grid library (SourceGrid2/SourceLibrary); written from the program's calls.
// Behaviours attached to cells: event hooks and the "unselectable" marker.
using System.Collections.Generic;

namespace SourceGrid2.BehaviorModels
{
	public interface IBehaviorModel { }

	/// <summary>The behaviours of one cell, in insertion order.</summary>
	public class BehaviorModelCollection
	{
		private readonly List<IBehaviorModel> items = new List<IBehaviorModel>();

		public int Count { get { return items.Count; } }

		public IBehaviorModel this[int index] { get { return items[index]; } }

		public void Add(IBehaviorModel behavior) { items.Add(behavior); }

		internal bool Contains(IBehaviorModel behavior) { return items.Contains(behavior); }

		/// <summary>A copy, so handlers may change the grid (and the list) while events run.</summary>
		internal IBehaviorModel[] Snapshot() { return items.ToArray(); }
	}

	/// <summary>Events raised by the grid for the cell that holds this behaviour.</summary>
	public class CustomEvents : IBehaviorModel
	{
		public event PositionEventHandler Click;
		public event PositionEventHandler DoubleClick;
		public event PositionMouseEventHandler MouseUp;
		public event PositionContextMenuEventHandler ContextMenuPopUp;
		public event PositionCancelEventHandler EditEnded;
		public event PositionEventHandler ValueChanged;

		internal void OnClick(PositionEventArgs e) { if (Click != null) Click(this, e); }
		internal void OnDoubleClick(PositionEventArgs e) { if (DoubleClick != null) DoubleClick(this, e); }
		internal void OnMouseUp(PositionMouseEventArgs e) { if (MouseUp != null) MouseUp(this, e); }
		internal void OnContextMenuPopUp(PositionContextMenuEventArgs e) { if (ContextMenuPopUp != null) ContextMenuPopUp(this, e); }
		internal void OnEditEnded(PositionCancelEventArgs e) { if (EditEnded != null) EditEnded(this, e); }
		internal void OnValueChanged(PositionEventArgs e) { if (ValueChanged != null) ValueChanged(this, e); }
	}

	/// <summary>Marks a cell that cannot take focus or selection by mouse or keyboard.</summary>
	public class Unselectable : IBehaviorModel
	{
		public static readonly Unselectable Default = new Unselectable();
	}
}
