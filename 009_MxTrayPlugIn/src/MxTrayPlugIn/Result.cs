/*
 * An immutable outcome record that holds an id, a description, optional resolve text and title,
 * and a severity level. The two shorter constructors chain into the full one and pass null for the
 * resolve text and title they lack.
 */
using System.Runtime.InteropServices;

namespace MxTrayPlugIn
{
	[ComVisible(true)]
	public class Result
	{
		/// <summary>
		/// These initial values never survive, because every constructor ends in the five-argument
		/// one, which assigns each field.
		/// </summary>
		private long _id = long.MinValue;
		private string _descriptionText = null;
		private string _resolveText = null;
		private string _title = null;
		private Levels _level = Levels.Information;

		public Result(long id, string descriptionText, Levels level)
			: this(id, descriptionText, (string)null, (string)null, level) { }
		public Result(long id, string descriptionText, string resolveText, Levels level)
			:this(id, descriptionText, resolveText, (string)null, level) { }
		public Result(long id, string descriptionText, string resolveText, string title, Levels level)
		{
			_id = id;
			_descriptionText = descriptionText;
			_resolveText = resolveText;
			_title = title;
			_level = level;
		}

		public long Id { get { return _id; } }
		public string DescriptionText { get { return _descriptionText; } }
		public string ResolveText { get { return _resolveText; } }
		public string Title { get { return _title; } }
		public Levels Level { get { return _level; } }
	}
}
