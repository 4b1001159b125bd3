using System.IO;

namespace LorveTec.Types
{
	//==================================================================================
	/// <summary>
	/// One file of a comparison: the custom file and the files at the same place in the previous
	/// and the new folder (null where there is none).
	/// </summary>
	public class FileDiffInfo
	{
		//--------------------------------------------------------------------------
		public FileInfo Custom { get; set; }
		//--------------------------------------------------------------------------
		public FileInfo Old { get; set; }
		//--------------------------------------------------------------------------
		public FileInfo New { get; set; }
		//--------------------------------------------------------------------------
		public string CustomRoot { get; set; }
		//--------------------------------------------------------------------------
	}
	//==================================================================================
}
