/*
 * Builds, once per process, a table of skin images for each listed control from an embedded XML
 * configuration and image properties on the resource class, and serves it together with a shared
 * font and colours. The static constructor creates the single instance. Its constructor picks the
 * font, parses the XML, and for each control name finds the matching row, resolves up to four
 * state images by reflection, caches them by path and stores an ImageObject. Controls call
 * GetImageObject with their type name and get null when the row was missing, incomplete or failed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using System.Drawing.Text;
using Skin.Properties;

namespace Skinning
{
	/// <summary>
	/// This class reads the images and values out of the embedded skin configuration
	/// and the embedded image resources.
	/// </summary>
	internal class SkinLoader
	{
		const string configXMLFilename="Skinning.xml";
		private static SkinLoader _instance;
		public static SkinLoader Instance
		{
			get
			{
				return _instance;
			}
		}





		#region static

		/// <summary>
		/// Runs before Instance is first read, so every caller shares one instance whose images are
		/// already loaded.
		/// </summary>
		static SkinLoader()
		{
			_instance=new SkinLoader();
		}

		#endregion

		#region dtor

		/// <summary>
		/// Releases the private font collection when the instance is finalized.
		/// </summary>
		~SkinLoader()
		{
			if (_pfc!=null)
			{
				_pfc.Dispose();
				_pfc=null;
			}
		}

		#endregion

		#region Data

		/// <summary>
		/// Dark grey for normal text and light grey for disabled text, exposed read-only below.
		/// </summary>
		private System.Drawing.Color _foregoundColor=System.Drawing.Color.FromArgb(65, 65, 65);
		Color _disabledColor=Color.FromArgb(210, 210, 210);

		private Font _belrinorFont;

		/// <summary>
		/// Keyed by the image path string from the configuration, so rows that name the same file
		/// share one Image object.
		/// </summary>
		Dictionary<string, System.Drawing.Image> _images=new Dictionary<string, System.Drawing.Image>();
		/// <summary>
		/// Keyed by control type name or icon name; a null value means the row was found but lacked
		/// an image or a location.
		/// </summary>
		Dictionary<string, ImageObject> _controls=new Dictionary<string, ImageObject>();

		private ControlConfiguration _config;


		private PrivateFontCollection _pfc;

		#endregion

		#region ctor

		private SkinLoader()
		{
			// BelrinorFont
			if ((_pfc!=null) && (_pfc.Families.Length>0))
			{
				var family=_pfc.Families[0];
				if (family.IsStyleAvailable(FontStyle.Regular))
				{
					_belrinorFont=new Font(family, 11f, FontStyle.Regular, GraphicsUnit.Pixel);
				}
			}


			// Falls back to the system default font's name at 11 pixels when no regular-style
			// private family was chosen.
			if (BelrinorFont==null)
			{
				_belrinorFont=new Font(SystemFonts.DefaultFont.Name, 11f, FontStyle.Regular, GraphicsUnit.Pixel);
			}



			ControlConfiguration config=new ControlConfiguration();
			this._config=config;

			// A parse failure only raises a debug assertion; if no rows were read, every control
			// below fails its row lookup and gets no entry.
			try
			{
				config.ReadXml(new System.IO.StringReader(Skin.Properties.Resources.Skinning));
			}
			catch (Exception)
			{
				Debug.Assert(false);
			}



			// Each name must equal the type column of a row in the XML; icons use their enum
			// names, and the titlebar brand uses the titlebar name plus a suffix.
			List<string> controls=new List<string>(new string[] {
				typeof(SkinButton).Name, 
				typeof(SkinCheckBox).Name,
				typeof(SkinAbort).Name, 
				typeof(SkinLeftArrow).Name, 
				typeof(SkinRightArrow).Name, 
				typeof(SkinTitlebar).Name, 
				typeof(SkinPanel).Name,
				typeof(SkinComboBox).Name,
				typeof(SkinLights).Name,
				SkinIcon.Icons.Information.ToString(),
				SkinIcon.Icons.Warning.ToString(),
				SkinIcon.Icons.Error.ToString(),
				SkinIcon.Icons.Question.ToString(),
				SkinIcon.Icons.Ok.ToString(),
				typeof(SkinTitlebar).Name+"Brand",
				typeof(SkinTextBoxBackground).Name,
				typeof(SkinInfoButton).Name,
				typeof(SkinTrackBar).Name


			});

			// Each control is handled in its own try, so one bad row skips only that control.
			foreach (string control in controls)
			{
				try
				{

					ControlConfiguration.SkinControlRow ccRow=null;
					// A linear search takes the first row whose type matches, and any later
					// duplicate rows are ignored.
					foreach (ControlConfiguration.SkinControlRow row in config.SkinControl.Rows)
					{
						if (row.type==control)
						{
							ccRow=row;
							break;
						}
					}

					// Throwing jumps to the catch below, so a control without a row gets no
					// dictionary entry at all.
					if (ccRow==null)
						throw new Exception();

					System.Drawing.Image defaultImg=null, disabledImg=null, selectedImg=null, highlitedImg=null;

					// The cache is checked first; otherwise a path such as "skin/button.png" is
					// reduced to "button" and looked up as a member of the resource class.
					if (_images.ContainsKey(ccRow.defaultImage))
					{
						defaultImg=_images[ccRow.defaultImage];
					}
					else if (!string.IsNullOrEmpty(ccRow.defaultImage))
					{
						var r=typeof(Skin.Properties.Resources).GetMember(Path.GetFileNameWithoutExtension(ccRow.defaultImage));
						if (r.Length>0)
						{

							MemberInfo memberInfo=r[0];
							PropertyInfo propInfo=memberInfo as PropertyInfo;
							if (propInfo!=null)
							{
								// Invoked with a null target, which requires a static getter; the
								// as-cast leaves the image null when the property does not return
								// an Image.
								defaultImg=propInfo.GetGetMethod().Invoke(null, null) as System.Drawing.Image;
								_images[ccRow.defaultImage]=defaultImg;
							}
						}
					}

					if (_images.ContainsKey(ccRow.disabledImage))
					{
						disabledImg=_images[ccRow.disabledImage];
					}
					else if (!string.IsNullOrEmpty(ccRow.disabledImage))
					{
						var r=typeof(Skin.Properties.Resources).GetMember(Path.GetFileNameWithoutExtension(ccRow.disabledImage));
						if (r.Length>0)
						{

							MemberInfo memberInfo=r[0];
							PropertyInfo propInfo=memberInfo as PropertyInfo;
							if (propInfo!=null)
							{
								disabledImg=propInfo.GetGetMethod().Invoke(null, null) as System.Drawing.Image;
								_images[ccRow.disabledImage]=disabledImg;
							}
						}
					}

					if (_images.ContainsKey(ccRow.selectedImage))
					{
						selectedImg=_images[ccRow.selectedImage];
					}
					else if (!string.IsNullOrEmpty(ccRow.selectedImage))
					{
						var r=typeof(Skin.Properties.Resources).GetMember(Path.GetFileNameWithoutExtension(ccRow.selectedImage));
						if (r.Length>0)
						{

							MemberInfo memberInfo=r[0];
							PropertyInfo propInfo=memberInfo as PropertyInfo;
							if (propInfo!=null)
							{
								selectedImg=propInfo.GetGetMethod().Invoke(null, null) as System.Drawing.Image;
								_images[ccRow.selectedImage]=selectedImg;
							}
						}
					}

					if (_images.ContainsKey(ccRow.highlitedImage))
					{
						highlitedImg=_images[ccRow.highlitedImage];
					}
					else if (!string.IsNullOrEmpty(ccRow.highlitedImage))
					{
						var r=typeof(Skin.Properties.Resources).GetMember(Path.GetFileNameWithoutExtension(ccRow.highlitedImage));
						if (r.Length>0)
						{

							MemberInfo memberInfo=r[0];
							PropertyInfo propInfo=memberInfo as PropertyInfo;
							if (propInfo!=null)
							{
								highlitedImg=propInfo.GetGetMethod().Invoke(null, null) as System.Drawing.Image;
								_images[ccRow.highlitedImage]=highlitedImg;
							}
						}
					}

					ImageObject cImg=null;
					// Built only when all four images loaded and all four locations are non-empty;
					// the inner pattern is converted without any check.
					if (defaultImg!=null && disabledImg!=null && selectedImg!=null && highlitedImg!=null && ccRow.disabledLocation!=Rect.Empty && ccRow.defaultLocation!=Rect.Empty && ccRow.selectedLocation!=Rect.Empty && ccRow.highlitedLocation!=Rect.Empty)
						cImg=new ImageObject(defaultImg, ccRow.defaultLocation.ToRectangle(), disabledImg, ccRow.disabledLocation.ToRectangle(), selectedImg, ccRow.selectedLocation.ToRectangle(), highlitedImg, ccRow.highlitedLocation.ToRectangle(), ccRow.innerPattern.ToRectangle());

					// Stores null when the check above fails, so callers must cope with a missing
					// skin.
					_controls[control]=cImg;
				}
				catch (Exception)
				{
					Debug.Assert(false);
				}
			}
		}

		#endregion

		public Color ForegroundColor
		{
			get
			{
				return _foregoundColor;
			}
		}

		public Color DisabledColor
		{
			get
			{
				return _disabledColor;
			}
		}


		public Font BelrinorFont
		{
			get
			{
				return _belrinorFont;
			}
		}



		/// <summary>
		/// Returns null both for names that were never listed and for names whose skin was
		/// incomplete.
		/// </summary>
		public ImageObject GetImageObject(string controlName)
		{
			if (_controls.ContainsKey(controlName))
				return _controls[controlName];
			return null;
		}

	}
}
