/*
 * A UI screen that shows a web page at a size the user chooses. Init builds a URL field, width and
 * height fields, two buttons and the page. CreateHtmlPage reads the size fields into m_PageRect
 * and rebuilds the background and the page. "Update" only reloads the page from the URL field
 * inside the stored m_PageRect, so size edits take effect only after "Change Sizet". Every field
 * is read from the widgets at click time; the m_Input*String values only seed the widgets once.
 */
using UnityEngine;

public class HtmlParserManager : UINode
{
	#region Constants
	/// <summary>
	/// Fallback page size, used when a size field is empty, not a number, or 0.
	/// </summary>
	private const int DEFAULT_WIDTH = 600;
	private const int DEFAULT_HEGHT = 600;
	#endregion

	#region Variables
	/// <summary>
	/// Static handle to the last awakened screen, assigned in DoAwake.
	/// </summary>
	public static HtmlParserManager instance;

	private UIHtmlPage m_Page;

	private UITextField m_InputUrl;
	private UITextField m_InputWidth;
	private UITextField m_InputHeight;

	private UIImage m_HtmlPageBackgroundImage;

	private string m_InputUrlString;
	private string m_InputWidthString;
	private string m_InputHeightString;

    /// <summary>
    /// Last page area computed by CreateHtmlPage; OnUpdateClick reuses it as is.
    /// </summary>
    private Rect m_PageRect;
	#endregion

	#region Methods

	protected override void DoAwake()
	{
		base.DoAwake();

		instance = this;
	}

	private void Start ()
	{
		Init();
	}

	private void Init()
	{
		// The camera and renderer are initialized before this node is registered as a UI group and
		// before any style is looked up with UIRender.GetStyle.
		UICamera.instance.Init();
		UIRender.instance.Init();

		UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Normal);

		UIUtils.CreateBackground(this, UIUtils.EBackroundType.Main);

        // Row of the URL field; the size fields below are laid out from it.
        Rect inputSize = new Rect(10, 10, 620, 30);

		// Must run before the text fields are created, since they take these strings as their
		// initial text.
		SetDeafultValues();

		UIImage.Create(this, "input_background", new RectOffset(5, 5, 5, 5).Add(inputSize), UIStyleStateType.Normal, UIRender.GetStyle("menu_page_button"));
		m_InputUrl = UITextField.Create(this, "url_input", inputSize,
							m_InputUrlString, "Please input url and click Update",
							UIRender.GetStyle("menu_help_content_#text"), 500, true, UIKeyboardType.Message, true);

        int size = 20;
        // center.y is 25, so this row starts at y = 65; each half is 620 / 2 - 20 / 2 = 300 wide,
        // which leaves a 20-pixel gap between the two fields.
        Rect inputSizeWidth = new Rect(inputSize.x, (int)(inputSize.center.y + 40), inputSize.width / 2 - size / 2, inputSize.height);
        UIImage.Create(this, "input_background", new RectOffset(5, 5, 5, 5).Add(inputSizeWidth), UIStyleStateType.Normal, UIRender.GetStyle("menu_page_button"));
        m_InputWidth = UITextField.Create(this, "input_width", inputSizeWidth,
                            m_InputWidthString, "Please input width",
                            UIRender.GetStyle("menu_help_content_#text"), 500, true, UIKeyboardType.Message, true);

        // x = 10 + 300 + 20 = 330, so this field ends at 630, matching the URL row's right edge.
        Rect inputSizeHeight = new Rect(inputSize.x + inputSizeWidth.width + size, (int)(inputSize.center.y + 40), inputSize.width / 2 - size / 2, inputSize.height);
        UIImage.Create(this, "input_background", new RectOffset(5, 5, 5, 5).Add(inputSizeHeight), UIStyleStateType.Normal, UIRender.GetStyle("menu_page_button"));
        m_InputHeight = UITextField.Create(this, "input_height", inputSizeHeight,
                            m_InputHeightString, "Please input height",
                            UIRender.GetStyle("menu_help_content_#text"), 500, true, UIKeyboardType.Message, true);

        UIButton.Create(this, "update_button", new Rect(640, 10, 240, 35), true, false, false, "Update",
             UIRender.GetStyle("dialog_button_positive"),
             OnUpdateClick);

        // Aligned with the size fields' row, at y = 65.
        UIButton.Create(this, "update_size_button", new Rect(640, inputSizeHeight.yMin, 240, 35), "Change Sizet",
            UIRender.GetStyle("dialog_button_positive"),
            this.OnChangeSizeClicked,
            UIButtonHoverModificator.BelowTextAppearingEffect
       );

        // Builds the first page from the default values seeded above.
        CreateHtmlPage();
    }

    private void SetDeafultValues()
    {
        m_InputUrlString = "https://hands.example/unity/hands/?lang=ru";
        m_InputWidthString = DEFAULT_WIDTH.ToString();
        m_InputHeightString = DEFAULT_HEGHT.ToString();
    }

    /// <summary>
    /// Text that fails to parse leaves number at 0, so it falls back to 600 just like an explicit
    /// 0. For example "abc" gives 600 and "800" gives 800.
    /// </summary>
    private int GetHtmlPageWidth()
    {
        int number = 0;

        int.TryParse(m_InputWidth.Text, out number);

        if(number == 0)
        {
            return DEFAULT_WIDTH;
        }

        return number;
    }

    private int GetHtmlPageHeight()
    {
        int number = 0;

        int.TryParse(m_InputHeight.Text, out number);

        if (number == 0)
        {
            return DEFAULT_HEGHT;
        }

        return number;
    }

    private void CreateHtmlPage()
    {
        // The page sits below both input rows, at (20, 120).
        m_PageRect = new Rect(20, 120, GetHtmlPageWidth(), GetHtmlPageHeight());

        // The old background and page are removed before new ones are made, so repeated resizes
        // don't stack copies.
        if (m_HtmlPageBackgroundImage.IsNotNULL())
        {
            m_HtmlPageBackgroundImage.Remove();
        }

        // Background extends the page area by 10 on the left, right and bottom, and by 0 on top.
        m_HtmlPageBackgroundImage = UIImage.Create(this, "page_background",
                                                   new RectOffset(10, 10, 0, 10).Add(m_PageRect),
                                                   UIStyleStateType.Normal, UIRender.GetStyle("dialog_background"));

        if (m_Page.IsNotNULL())
        {
            m_Page.Remove();
        }

        m_Page = UIHtmlPage.Create(this, "html_page", m_PageRect, m_InputUrl.Text, true);
    }

    private void OnUpdateClick()
    {
		// An empty URL leaves the current page in place.
		if (string.IsNullOrEmpty(m_InputUrl.Text))
		{
			return;
		}
        if (m_Page.IsNotNULL())
        {
            m_Page.Remove();
        }
        m_Page = UIHtmlPage.Create(this, "html_page", m_PageRect, m_InputUrl.Text, true);
    }

    private void OnChangeSizeClicked()
    {       
        CreateHtmlPage();
    }
	#endregion
}
