/*
 * Loads the skin's shared graphics once per process: an embedded font read from resource bytes,
 * and a set of ImageObject entries cut from four resource bitmaps. The static constructor builds
 * the single instance. Its private constructor sets up the fonts first and then the images.
 * Instance and the read-only getters then hand the same objects to every caller. The font bytes
 * stay pinned through a GCHandle that the PrivateFontCollection reads from, and the finalizer
 * disposes the collection before freeing the handle. When the embedded font cannot be used, a
 * generic sans-serif font of the same pixel size takes its place.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using ExtendedControls.Properties;

namespace ExtendedControls
{
  /// <summary>
  /// collects images for the Skin
  /// </summary>
  internal class SkinImage
  {
    #region Member
    /// <summary>
    /// The one shared instance, set by the static constructor before any member of the class is
    /// used.
    /// </summary>
    private static SkinImage _instance;
    /// <summary>
    /// Each ImageObject field is assigned once in the private constructor and only read afterwards
    /// through its getter.
    /// </summary>
    private ImageObject _form;
    private ImageObject _button;
    private ImageObject _smallbutton;
    private ImageObject _comboBox;
    private ImageObject _titleBar;
    private ImageObject _background;
    private ImageObject _tabbar;
    private ImageObject _tabbutton;
    private ImageObject _leftarrow;
    private ImageObject _rightarrow;
    private ImageObject _infobutton;
    private ImageObject _progressBar;
    private ImageObject _abort;
    private ImageObject _panel;
    private ImageObject _comboBoxBlue;
    private ImageObject _checkbox;
    private ImageObject _maximizeNormal;
    private ImageObject _maximizePressed;
    private ImageObject _minimize;
    private ImageObject _radiobutton;
    private ImageObject _textbox;
    /// <summary>
    /// Never null once construction has finished: it holds either the embedded font or the same
    /// object as _alternateFont.
    /// </summary>
    private Font _belrinorFont;
    private Font _alternateFont;
    /// <summary>
    /// Holds the embedded font family loaded from pinned memory; it is disposed only by the
    /// finalizer.
    /// </summary>
    private PrivateFontCollection _pfc;
    /// <summary>
    /// Pins the font resource bytes so their address, passed to AddMemoryFont, stays valid for as
    /// long as the collection lives.
    /// </summary>
    private System.Runtime.InteropServices.GCHandle _fontData;
    #endregion

    /// <summary>
    /// The runtime calls this once, before the first use of SkinImage, so every font and bitmap
    /// loads on first access. An exception thrown while loading surfaces as a
    /// TypeInitializationException, and the class then stays unusable.
    /// </summary>
    static SkinImage()
    {
      _instance = new SkinImage();
    }

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static SkinImage Instance
    {
      // Returns the eagerly built instance; no locking is needed because the static constructor
      // has already run.
      get
      {
        return _instance;
      }
    }

    /// <summary>
    /// The collection is disposed before the handle is freed, because the collection reads the
    /// pinned bytes. The null check keeps Dispose and Free paired, so the handle is freed only when
    /// a collection existed.
    /// </summary>
    ~SkinImage()
    {
      if (_pfc != null)
      {
        _pfc.Dispose();
        _pfc = null;
        _fontData.Free();
      }
    }


    #region private constructor
    /// <summary>
    /// Runs only from the static constructor. The font work comes first so that BelrinorFont and
    /// AlternateFont are set even though the bitmap loading follows.
    /// </summary>
    private SkinImage()
    {
      // load font
      _fontData =
          System.Runtime.InteropServices.GCHandle.Alloc(Resources.BelrinorCorpid_Regular,
          System.Runtime.InteropServices.GCHandleType.Pinned);

      if (_pfc == null)
      {
        _pfc = new PrivateFontCollection();
      }

      // The length passed is the full byte count of the resource, and the pointer comes from the
      // pinned handle allocated just above.
      _pfc.AddMemoryFont(_fontData.AddrOfPinnedObject(), Resources.BelrinorCorpid_Regular.Length);
      // The collection reads the bytes as long as its fonts are in use, so they stay pinned until
      // the finalizer has disposed of it.

      Font f = null;

      // load font form fontFamily
      float fontSize = 11;
      // On Unix the font is one pixel larger, 12 instead of 11; the same size is also used for the
      // alternate font.
      if (Environment.OSVersion.Platform == PlatformID.Unix)
      {
        fontSize = 12;
      }
      
      // Only the first family in the collection is used; any further families in the resource are
      // ignored.
      if(_pfc != null && _pfc.Families.Length > 0)
      {
        FontFamily ff = _pfc.Families[0];
        if(ff.IsStyleAvailable(FontStyle.Regular))
        {
          // GraphicsUnit.Pixel makes the size a pixel height, so 11 stays 11 pixels whatever the
          // screen DPI.
          f = new Font(ff, fontSize, FontStyle.Regular, GraphicsUnit.Pixel);
          // libgdiplus (Mono) gives no metrics for a family loaded from memory, and every control
          // measures its font, so such a font is not used either.
          try
          {
            ff.GetLineSpacing(FontStyle.Regular);
          }
          catch (ArgumentException)
          {
            f = null;
          }
        }
      }

      // Created in every case, so AlternateFont is available even when the embedded font works.
      _alternateFont = new Font(FontFamily.GenericSansSerif, fontSize, FontStyle.Regular, GraphicsUnit.Pixel);
      // When the embedded font is unusable, BelrinorFont and AlternateFont become the same Font
      // object.
      if (f==null)
      {
        // This is the only trace of the fallback; callers cannot tell it apart except by comparing
        // BelrinorFont with AlternateFont.
        Console.WriteLine("use alternate font");
        f = _alternateFont;
      }

      // Diagnostic output on Unix only: it prints the line spacing of every installed family to
      // the console.
      if (Environment.OSVersion.Platform == PlatformID.Unix)
      {
        foreach (FontFamily ff in FontFamily.Families)
        {
          Console.WriteLine(String.Format("FontFamily: {0} GetLineSpacing: {1}", ff.ToString(), ff.GetLineSpacing(FontStyle.Regular)));
        }
      }

      // Assigned only after the fallback has been applied, so the field is never left null.
      _belrinorFont = f;

      // load bitmaps
      Bitmap bmp_RSIND_inhalte_trans_def = Resources.RSIND_inhalte_trans_def;
      // Each of the four state bitmaps, _def, _dis, _sel and _hi, is read once into a local and
      // shared by all the ImageObjects below.
      Bitmap bmp_RSIND_inhalte_trans_dis = Resources.RSIND_inhalte_trans_dis;
      Bitmap bmp_RSIND_inhalte_trans_sel = Resources.RSIND_inhalte_trans_sel;
      Bitmap bmp_RSIND_inhalte_trans_hi = Resources.RSIND_inhalte_trans_hi;

      // Each ImageObject gets the same source rectangle in all four state bitmaps, plus a fifth
      // rectangle. FromLTRB turns edges into position and size; for example (675, 89, 869, 203)
      // becomes X 675, Y 89, Width 194, Height 114.
      _button = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(675, 89, 869, 203),
                              bmp_RSIND_inhalte_trans_dis, Rectangle.FromLTRB(675, 89, 869, 203),
                              bmp_RSIND_inhalte_trans_sel, Rectangle.FromLTRB(675, 89, 869, 203),
                              bmp_RSIND_inhalte_trans_hi, Rectangle.FromLTRB(675, 89, 869, 203),
                              Rectangle.FromLTRB(8, 6, 10, 10));

      // The combo box region is 100 by 21 pixels, the same size and rows as the textbox region at
      // 261..361.
      _comboBox = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(363, 79, 463, 100),
                              bmp_RSIND_inhalte_trans_dis, Rectangle.FromLTRB(363, 79, 463, 100),
                              bmp_RSIND_inhalte_trans_sel, Rectangle.FromLTRB(363, 79, 463, 100),
                              bmp_RSIND_inhalte_trans_hi, Rectangle.FromLTRB(363, 79, 463, 100),
                              Rectangle.FromLTRB(3, 3, 22, 4));

      // The _def bitmap serves all four states, so the form looks the same whatever state is asked
      // for. For the fifth rectangle, FromLTRB keeps the four numbers as Left, Top, Right and
      // Bottom even when Right is below Left: here Width is 10 - 71 = -61.
      _form = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(112, 399, 211, 520),
                              bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(112, 399, 211, 520),
                              bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(112, 399, 211, 520),
                              bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(112, 399, 211, 520),
                              Rectangle.FromLTRB(71, 23, 10, 10));

      // Source region 127 by 28 pixels.
      _smallbutton = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(261, 1, 388, 29),
                              bmp_RSIND_inhalte_trans_dis, Rectangle.FromLTRB(261, 1, 388, 29),
                              bmp_RSIND_inhalte_trans_sel, Rectangle.FromLTRB(261, 1, 388, 29),
                              bmp_RSIND_inhalte_trans_hi, Rectangle.FromLTRB(261, 1, 388, 29),
                              Rectangle.FromLTRB(6, 5, 5, 7));

      // Same left edge, top and width as the form region, but only rows 399..421, i.e. the top 22
      // rows of it; again only _def is used.
      _titleBar = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(112, 399, 211, 421),
                              bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(112, 399, 211, 421),
                              bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(112, 399, 211, 421),
                              bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(112, 399, 211, 421),
                              Rectangle.FromLTRB(71, 1, 1, 1));

      // Background is drawn from _def in every state, source region 100 by 80 pixels.
      _background = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(1, 350, 101, 430),
                              bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(1, 350, 101, 430),
                              bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(1, 350, 101, 430),
                              bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(1, 350, 101, 430),
                              Rectangle.FromLTRB(6, 36, 8, 8));

      // A strip 9 pixels wide and 31 high from _def only; it shares rows 236..267 with the tab
      // button.
      _tabbar = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(25, 236, 34, 267),
                              bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(25, 236, 34, 267),
                              bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(25, 236, 34, 267),
                              bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(25, 236, 34, 267),
                              Rectangle.FromLTRB(1, 1, 1, 1));
        
      // Unlike the tab bar, the tab button takes its four states from the four different bitmaps.
      _tabbutton = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(1, 236, 16, 267),
                              bmp_RSIND_inhalte_trans_dis, Rectangle.FromLTRB(1, 236, 16, 267),
                              bmp_RSIND_inhalte_trans_sel, Rectangle.FromLTRB(1, 236, 16, 267),
                              bmp_RSIND_inhalte_trans_hi, Rectangle.FromLTRB(1, 236, 16, 267),
                              Rectangle.FromLTRB(3, 1, 3, 5));
      
      // The left and right arrows lie in the same row band, 344..382, and use the same fifth
      // rectangle. Their widths differ: 45 here against 44 for the right arrow.
      _leftarrow = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(530, 344, 575, 382),
                              bmp_RSIND_inhalte_trans_dis, Rectangle.FromLTRB(530, 344, 575, 382),
                              bmp_RSIND_inhalte_trans_sel, Rectangle.FromLTRB(530, 344, 575, 382),
                              bmp_RSIND_inhalte_trans_hi, Rectangle.FromLTRB(530, 344, 575, 382),
                              Rectangle.FromLTRB(4, 4, 4, 6));
      _rightarrow = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(581, 344, 625, 382),
                              bmp_RSIND_inhalte_trans_dis, Rectangle.FromLTRB(581, 344, 625, 382),
                              bmp_RSIND_inhalte_trans_sel, Rectangle.FromLTRB(581, 344, 625, 382),
                              bmp_RSIND_inhalte_trans_hi, Rectangle.FromLTRB(581, 344, 625, 382),
                              Rectangle.FromLTRB(4, 4, 4, 6));
      // A 14 by 14 pixel region.
      _infobutton = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(260, 271, 274, 285),
                              bmp_RSIND_inhalte_trans_dis, Rectangle.FromLTRB(260, 271, 274, 285),
                              bmp_RSIND_inhalte_trans_sel, Rectangle.FromLTRB(260, 271, 274, 285),
                              bmp_RSIND_inhalte_trans_hi, Rectangle.FromLTRB(260, 271, 274, 285),
                              Rectangle.FromLTRB(4, 4, 4, 4));

      // A wide strip, 599 by 22 pixels.
      _progressBar = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(263, 51, 862, 73),
                              bmp_RSIND_inhalte_trans_dis, Rectangle.FromLTRB(263, 51, 862, 73),
                              bmp_RSIND_inhalte_trans_sel, Rectangle.FromLTRB(263, 51, 862, 73),
                              bmp_RSIND_inhalte_trans_hi, Rectangle.FromLTRB(263, 51, 862, 73),
                              Rectangle.FromLTRB(3, 2, 2, 2));

      // Abort, minimize and the two maximize images sit side by side in the row band 161..183,
      // each 22 pixels high.
      _abort = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(182, 161, 209, 183),
                              bmp_RSIND_inhalte_trans_dis, Rectangle.FromLTRB(182, 161, 209, 183),
                              bmp_RSIND_inhalte_trans_sel, Rectangle.FromLTRB(182, 161, 209, 183),
                              bmp_RSIND_inhalte_trans_hi, Rectangle.FromLTRB(182, 161, 209, 183),
                              Rectangle.FromLTRB(4, 4, 4, 4));
      
      // Source region 79 by 61 pixels, with a large second value (53) in the fifth rectangle.
      _panel = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(177, 335, 256, 396),
                              bmp_RSIND_inhalte_trans_dis, Rectangle.FromLTRB(177, 335, 256, 396),
                              bmp_RSIND_inhalte_trans_sel, Rectangle.FromLTRB(177, 335, 256, 396),
                              bmp_RSIND_inhalte_trans_hi, Rectangle.FromLTRB(177, 335, 256, 396),
                              Rectangle.FromLTRB(1, 53, 2, 1));
      // Source region 50 by 37 pixels.
      _comboBoxBlue = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(389, 344, 439, 381),
                              bmp_RSIND_inhalte_trans_dis, Rectangle.FromLTRB(389, 344, 439, 381),
                              bmp_RSIND_inhalte_trans_sel, Rectangle.FromLTRB(389, 344, 439, 381),
                              bmp_RSIND_inhalte_trans_hi, Rectangle.FromLTRB(389, 344, 439, 381),
                              Rectangle.FromLTRB(5, 5, 40, 5));
      // Checkbox region 16 by 15 pixels; radiobutton below is 18 by 18.
      _checkbox = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(240, 3, 256, 18),
                              bmp_RSIND_inhalte_trans_dis, Rectangle.FromLTRB(240, 3, 256, 18),
                              bmp_RSIND_inhalte_trans_sel, Rectangle.FromLTRB(240, 3, 256, 18),
                              bmp_RSIND_inhalte_trans_hi, Rectangle.FromLTRB(240, 3, 256, 18),
                              Rectangle.FromLTRB(1, 1, 1, 1));
      _maximizeNormal = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(156, 161, 183, 183),
                              bmp_RSIND_inhalte_trans_dis, Rectangle.FromLTRB(156, 161, 183, 183),
                              bmp_RSIND_inhalte_trans_sel, Rectangle.FromLTRB(156, 161, 183, 183),
                              bmp_RSIND_inhalte_trans_hi, Rectangle.FromLTRB(156, 161, 183, 183),
                              Rectangle.FromLTRB(4, 4, 4, 4));
      _maximizePressed = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(104, 161, 130, 183),
                              bmp_RSIND_inhalte_trans_dis, Rectangle.FromLTRB(104, 161, 130, 183),
                              bmp_RSIND_inhalte_trans_sel, Rectangle.FromLTRB(104, 161, 130, 183),
                              bmp_RSIND_inhalte_trans_hi, Rectangle.FromLTRB(104, 161, 130, 183),
                              Rectangle.FromLTRB(4, 4, 4, 4));
      _minimize = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(130, 161, 157, 183),
                              bmp_RSIND_inhalte_trans_dis, Rectangle.FromLTRB(130, 161, 157, 183),
                              bmp_RSIND_inhalte_trans_sel, Rectangle.FromLTRB(130, 161, 157, 183),
                              bmp_RSIND_inhalte_trans_hi, Rectangle.FromLTRB(130, 161, 157, 183),
                              Rectangle.FromLTRB(4, 4, 4, 4));
      _radiobutton = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(239, 21, 257, 39),
                              bmp_RSIND_inhalte_trans_dis, Rectangle.FromLTRB(239, 21, 257, 39),
                              bmp_RSIND_inhalte_trans_sel, Rectangle.FromLTRB(239, 21, 257, 39),
                              bmp_RSIND_inhalte_trans_hi, Rectangle.FromLTRB(239, 21, 257, 39),
                              Rectangle.FromLTRB(2, 2, 2, 2));
      // Last image loaded; after this line every ImageObject field is set.
      _textbox = new ImageObject(bmp_RSIND_inhalte_trans_def, Rectangle.FromLTRB(261, 79, 361, 100),
                              bmp_RSIND_inhalte_trans_dis, Rectangle.FromLTRB(261, 79, 361, 100),
                              bmp_RSIND_inhalte_trans_sel, Rectangle.FromLTRB(261, 79, 361, 100),
                              bmp_RSIND_inhalte_trans_hi, Rectangle.FromLTRB(261, 79, 361, 100),
                              Rectangle.FromLTRB(2, 2, 2, 2));
    }
    #endregion

    #region public members
    /// <summary>
    /// Gets the form.
    /// </summary>
    /// <value>The form.</value>
    public ImageObject Form
    {
      // Every getter returns the field set in the constructor, so repeated calls give the same
      // object to all callers.
      get
      {
        return _form;
      }
    }

    /// <summary>
    /// Gets the button.
    /// </summary>
    /// <value>The button.</value>
    public ImageObject Button
    {
      get
      {
        return _button;
      }
    }

    /// <summary>
    /// Gets the smallbutton.
    /// </summary>
    /// <value>The smallbutton.</value>
    public ImageObject Smallbutton
    {
      get
      {
        return _smallbutton;
      }
    }

    /// <summary>
    /// Gets the comboBox.
    /// </summary>
    /// <value>The comboBox.</value>
    public ImageObject ComboBox
    {
      get
      {
        return _comboBox;
      }
    }

    /// <summary>
    /// Gets the titleBar.
    /// </summary>
    /// <value>The titleBar.</value>
    public ImageObject TitleBar
    {
      get
      {
        return _titleBar;
      }
    }

    /// <summary>
    /// Gets the background.
    /// </summary>
    /// <value>The background.</value>
    public ImageObject Background
    {
      get
      {
        return _background;
      }
    }

    /// <summary>
    /// Gets the tabbar.
    /// </summary>
    /// <value>The tabbar.</value>
    public ImageObject Tabbar
    {
      get
      {
        return _tabbar;
      }
    }

    /// <summary>
    /// Gets the tabbutton.
    /// </summary>
    /// <value>The tabbutton.</value>
    public ImageObject Tabbutton
    {
      get
      {
        return _tabbutton;
      }
    }
    
    /// <summary>
		/// Gets the leftarrow.
		/// </summary>
		/// <value>The leftarrow.</value>
    public ImageObject Leftarrow
    {
      get
      {
        return _leftarrow;
      }
    }

    /// <summary>
		/// Gets the Rightarrow.
    /// </summary>
		/// <value>The Rightarrow.</value>
    public ImageObject Rightarrow
    {
      get
      {
        return _rightarrow;
      }
    }

    /// <summary>
    /// Gets the infobutton.
    /// </summary>
    /// <value>The infobutton.</value>
    public ImageObject Infobutton
    {
      get
      {
        return _infobutton;
      }
    }

    /// <summary>
    /// Gets the progressBar.
    /// </summary>
    /// <value>The progressBar.</value>
    public ImageObject ProgressBar
    {
      get
      {
        return _progressBar;
      }
    }

    /// <summary>
    /// Gets the abort.
    /// </summary>
    /// <value>The abort.</value>
    public ImageObject Abort
    {
      get
      {
        return _abort;
      }
    }


    /// <summary>
    /// Panel and ComboBoxBlue work like the other getters, returning the shared instance.
    /// </summary>
    public ImageObject Panel
    {
      get
      {
        return _panel;
      }
    }
    public ImageObject ComboBoxBlue
    {
      get
      {
        return _comboBoxBlue;
      }
    }
		/// <summary>
		/// Gets the checkbox.
		/// </summary>
		/// <value>The checkbox.</value>
    public ImageObject Checkbox
    {
      get
      {
        return _checkbox;
      }
    }
		/// <summary>
		/// Gets the maximizeNormal.
		/// </summary>
		/// <value>The maximizeNormal.</value>
    public ImageObject MaximizeNormal
    {
      get
      {
        return _maximizeNormal;
      }
    }

		/// <summary>
		/// Gets the maximizePressed.
		/// </summary>
		/// <value>The maximizePressed.</value>
    public ImageObject MaximizePressed
    {
      get
      {
        return _maximizePressed;
      }
    }

		/// <summary>
		/// Gets the minimize.
		/// </summary>
		/// <value>The minimize.</value>
    public ImageObject Minimize
    {
      get
      {
        return _minimize;
      }
    }
    
		/// <summary>
    /// Gets the radiobutton.
    /// </summary>
    /// <value>The radiobutton.</value>
    public ImageObject Radiobutton
    {
      get
      {
        return _radiobutton;
      }
    }

		/// <summary>
		/// Gets the textbox.
		/// </summary>
		/// <value>The textbox.</value>
    public ImageObject Textbox
    {
      get
      {
        return _textbox;
      }
    }

    /// <summary>
    /// The returned Font is shared by every caller, so disposing or altering it would affect every
    /// control that uses it.
    /// </summary>
    public Font BelrinorFont
    {
      get 
      {
        return _belrinorFont;
      }
    }

    /// <summary>
    /// Generic sans-serif at the same pixel size as BelrinorFont; it may be the very same object
    /// when the embedded font was rejected.
    /// </summary>
    public Font AlternateFont
    {
      get
      {
        return _alternateFont;
      }
    }
    #endregion
  }
}
