namespace PocketTimeCard
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using Microsoft.WindowsCE.Forms;

  /// <summary>
  /// Summary description for Error.
  /// </summary>
  public class ErrorForm : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox textError;
	private string m_error = string.Empty;

	/// <summary>
	/// Write-only. The text reaches the box only in ErrorForm_Load, so set it before the form is
	/// shown; later changes are not displayed.
	/// </summary>
	public string ErrorMessage
	{
		set
		{
			m_error = value;
		}
	}

    public ErrorForm()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
	  this.textError = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      // 
      // textError
      // 
      this.textError.Location = new System.Drawing.Point(8, 32);
      this.textError.Multiline = true;
      this.textError.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.textError.Size = new System.Drawing.Size(224, 248);
      this.textError.Text = "";
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(8, 8);
      this.label1.Size = new System.Drawing.Size(168, 16);
      this.label1.Text = "The following error occurred";
      // 
      // Error
      // 
      this.ClientSize = new System.Drawing.Size(240, 295);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.textError);
	  this.MinimizeBox = false;
      this.Text = "Error";
	  this.Load += new System.EventHandler(this.ErrorForm_Load);
    }
    #endregion

    /// <summary>
    /// Back colour is applied at load, so every error screen uses the application-wide colour
    /// whatever the designer set.
    /// </summary>
    private void ErrorForm_Load(object sender, System.EventArgs e)
    {
      this.BackColor = Global.Const.BackColor;
      this.textError.Text = m_error;
    }
  }
}
