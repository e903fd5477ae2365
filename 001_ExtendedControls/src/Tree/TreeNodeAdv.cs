using System;

namespace ExtendedControls.Tree
{
	/// <summary>
	/// One row of a TreeViewAdv; Tag is the model node it shows.
	/// </summary>
	public class TreeNodeAdv
	{
		private object _tag;

		internal TreeNodeAdv(object tag)
		{
			_tag = tag;
		}

		public object Tag
		{
			get { return _tag; }
		}
	}
}
