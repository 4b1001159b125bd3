using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace LorveTec.Types
{
	//==================================================================================
	/// <summary>
	/// A project file (*.*proj): XML whose root holds one &lt;file&gt; element for each file of the
	/// project, its path relative to the project's folder.
	/// </summary>
	public class ProjectInfo
	{
		//--------------------------------------------------------------------------
		public string FullPath { get; set; }
		//--------------------------------------------------------------------------
		public string Name => Path.GetFileNameWithoutExtension(FullPath);
		//--------------------------------------------------------------------------
		public bool IsIncluded { get; set; }
		//--------------------------------------------------------------------------
		/// <summary>
		/// The files that the project lists, with full paths.
		/// </summary>
		public List<FileInfo> Files
		{
			get
			{
				var folder = Path.GetDirectoryName(FullPath);
				return XDocument.Load(FullPath).Root.Elements("file")
					.Select(file => new FileInfo(Path.Combine(folder, file.Value)))
					.ToList();
			}
		}
		//--------------------------------------------------------------------------
	}
	//==================================================================================
}
