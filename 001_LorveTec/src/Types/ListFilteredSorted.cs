/*
 * Keeps the items in an ObservableCollection and gives the views a ListCollectionView over it, so
 * adding to or removing from Items shows in the view. FilterMethod is the view's own Filter
 * predicate, and setting ItemFilter to a new text makes the view run that predicate over every
 * item again.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;

namespace LorveTec.Types
{
	//==================================================================================
	/// <summary>
	/// A list and the filtered, sorted view over it that the views bind to.
	/// </summary>
	public class ListFilteredSorted<T> : BaseNotify
	{
		//--------------------------------------------------------------------------
		string _ItemFilter = "";
		//--------------------------------------------------------------------------
		public ObservableCollection<T> Items { get; } = new ObservableCollection<T>();
		//--------------------------------------------------------------------------
		public ICollectionView ItemsFilteredSorted { get; }
		//--------------------------------------------------------------------------
		public Predicate<object> FilterMethod
		{
			get => ItemsFilteredSorted.Filter;
			// The predicate is stored on the view itself; with null, the view shows every item.
			set => ItemsFilteredSorted.Filter = value;
		}
		//--------------------------------------------------------------------------
		/// <summary>
		/// The text that FilterMethod looks for; every change filters the view again.
		/// </summary>
		public string ItemFilter
		{
			get => _ItemFilter;
			set
			{
				// Set returns false when the new text equals the current one, so assigning the
				// same text again skips the refresh.
				if (this.Set(ref _ItemFilter, value))
				{
					ItemsFilteredSorted.Refresh();
				}
			}
		}
		//--------------------------------------------------------------------------
		public ListFilteredSorted()
		{
			// The view is built once, over the get-only Items, so it always follows the same
			// collection.
			ItemsFilteredSorted = new ListCollectionView(Items);
		}
		//--------------------------------------------------------------------------
		public void RemoveItem(T item)
		{
			// An item that is not in the list leaves Items unchanged.
			Items.Remove(item);
		}
		//--------------------------------------------------------------------------
	}
	//==================================================================================
}
