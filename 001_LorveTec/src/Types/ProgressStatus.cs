/*
 * Holds a running job's state in five bindable properties. Each setter goes through Set, so
 * PropertyChanged fires only when a value actually changes. FolderDiff's DiffFiles clears Cancel,
 * resets Progress and sets Message and CanBeCanceled before it sets InProgress.
 */
namespace LorveTec.Types
{
	//==================================================================================
	/// <summary>
	/// The state of a running job, shown by the wait screen.
	/// </summary>
	public class ProgressStatus : BaseNotify
	{
		//--------------------------------------------------------------------------
		bool _Cancel;
		bool _CanBeCanceled;
		bool _InProgress;
		int _Progress;
		string _Message;
		//--------------------------------------------------------------------------
		public bool Cancel
		{
			get => _Cancel;
			// The wait screen's Cancel button sets this, and FolderDiff's loop checks it before
			// each file, so a file already being compared is finished first.
			set => this.Set(ref _Cancel, value);
		}
		//--------------------------------------------------------------------------
		public bool CanBeCanceled
		{
			get => _CanBeCanceled;
			set => this.Set(ref _CanBeCanceled, value);
		}
		//--------------------------------------------------------------------------
		public bool InProgress
		{
			get => _InProgress;
			set => this.Set(ref _InProgress, value);
		}
		//--------------------------------------------------------------------------
		/// <summary>
		/// From 0 to 100.
		/// </summary>
		public int Progress
		{
			get => _Progress;
			// Nothing clamps the value. FolderDiff reports i * 100 / count, so with 4 files the
			// last report is 3 * 100 / 4 = 75.
			set => this.Set(ref _Progress, value);
		}
		//--------------------------------------------------------------------------
		public string Message
		{
			get => _Message;
			set => this.Set(ref _Message, value);
		}
		//--------------------------------------------------------------------------
	}
	//==================================================================================
}
