namespace PocketTimeCard
{
  using System;
  using System.IO;
  using System.Drawing;
  using System.Drawing.Imaging;
  using System.Windows.Forms;
  using Microsoft.WindowsCE.Forms;

  /// <summary>
  /// Summary description for frmAbout.
  /// </summary>
  public class frmAbout : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Button btnRegister;
	private bool m_bRegistered;

    /// <summary>
    /// Builds the form by hand instead of through InitializeComponent; the register button starts
    /// hidden and OnPaint sets its visibility from m_bRegistered.
    /// </summary>
    public frmAbout(bool bRegistered)
    {
      this.Text = Global.Const.AppName;
      this.btnRegister = new System.Windows.Forms.Button();
      this.btnRegister.Bounds = new Rectangle(8, 92, 224, 40);
      this.btnRegister.Text = "Register Pocket Time Card";
      this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
      this.btnRegister.Parent = this;
      this.btnRegister.Hide();
      m_bRegistered = bRegistered;
    }

    /// <summary>
    /// Reflects any registration done from this form, so the caller can tell whether the user
    /// registered while it was open.
    /// </summary>
    public bool Registered
    {
      get
      {
        return m_bRegistered;
      }
    }

    protected override void Dispose( bool disposing )
    {
      base.Dispose( disposing );
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      Image imageBackground = Global.LoadImage("AboutBackground.JPG");
      // Everything is drawn onto this bitmap first and copied to the screen in one call at the
      // end.
      Bitmap drawingSurface = new Bitmap(this.Width, this.Height);
      Graphics gOffScreen = Graphics.FromImage(drawingSurface);
      // The source rectangle is the whole image and the destination is the client area, so the
      // background is stretched or shrunk to fit the form.
      gOffScreen.DrawImage(imageBackground, this.ClientRectangle, new Rectangle(0, 0, imageBackground.Width, imageBackground.Height), GraphicsUnit.Pixel);

      // draw the picture twice so we can have a transparent background
	  ImageAttributes imageAttribute = new ImageAttributes();
	  // Keying both bounds to white makes every pure white pixel of the icon transparent; the 33
	  // by 32 source is drawn at the same size.
	  imageAttribute.SetColorKey(Color.White, Color.White);
      gOffScreen.DrawImage(Global.LoadImage("PocketTimeCard.bmp"), 
                            new Rectangle(16,24,33,32), 0, 0, 33, 32, GraphicsUnit.Pixel, imageAttribute);

      // setup the fonts used when drawing text
      Font fBold = new Font("Tahoma", 9, FontStyle.Bold);
      Font fNormal = new Font("Tahoma", 9, FontStyle.Regular);

      SolidBrush blackBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
      Pen blackPen = new Pen(Color.Black);

      gOffScreen.DrawString(Global.Const.AppName, 
                            fBold, 
                            blackBrush,
                            new RectangleF(64, 24, 128, 16)); 
        
      // write version information
      gOffScreen.DrawString("Version " + SettingDefaults.GetProgramVersion(), 
                            fNormal, 
                            blackBrush,
                            new RectangleF(64, 40, 152, 16));

      gOffScreen.DrawLine(blackPen, 8, 60, 216, 60);

      // show the user whether or not they have registered
      if (m_bRegistered)
      {
        // Showing or hiding the button here means any repaint after the state changes brings the
        // button in line with it.
        gOffScreen.DrawString("Registered Copy", 
                              fBold, 
                              blackBrush,
                              new RectangleF(8, 72, 224, 40));
        this.btnRegister.Hide();
      }
      else
      {
        gOffScreen.DrawString("Un-Registered Copy", 
                              fBold, 
                              blackBrush,
                              new RectangleF(8, 72, 224, 40));
        this.btnRegister.Show();
      }

      gOffScreen.DrawString("Data File:", 
                            fBold, 
                            blackBrush,
                            new RectangleF(8, 140, 224, 16));
      // The path rectangle is 64 pixels tall so a long data file path can wrap over several lines.
      gOffScreen.DrawString(TaskDB.DBName(), 
                            fNormal, 
                            blackBrush,
                            new RectangleF(8, 160, 224, 64));

      gOffScreen.DrawLine(blackPen, 8, 226, 216, 226);

      gOffScreen.DrawString("Copyright 2004 Garritec Software." + "\r\n" +
                            "All Rights Reserved.", 
                            fNormal, 
                            blackBrush,
                            new RectangleF(8, 232, 224, 32));

      e.Graphics.DrawImage(drawingSurface, 0, 0);
      gOffScreen.Dispose();
      drawingSurface.Dispose();
      imageBackground.Dispose();
      imageAttribute.Dispose();
      fBold.Dispose();
      fNormal.Dispose();
      blackBrush.Dispose();
      blackPen.Dispose();

      base.OnPaint(e);
    }

    private void InitializeComponent()
    {
    }

    /// <summary>
    /// Runs the registration dialog modally and keeps its Registered result, which replaces the
    /// starting state for later paints and for the Registered property.
    /// </summary>
    private void btnRegister_Click(object sender, System.EventArgs e)
    {
      frmRegister frmRegister = new frmRegister();
      frmRegister.ShowDialog();
      m_bRegistered = frmRegister.Registered;
      frmRegister.Close();
      frmRegister.Dispose();
    }
  }
}
