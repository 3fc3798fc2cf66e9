/*
 * Runs one capture window on top of an IXrayWrapper. On Load, one logger is shared by the wrapper
 * and AutoExposure, ImageReady is subscribed, and the wrapper is bound to this window's handle
 * with the WM_USER message before it enumerates devices. Driver messages come back as WM_USER and
 * WndProc forwards them to the wrapper, which raises ImageReady. The Capture button arms the
 * devices. ImageReady then builds an XrayImage, writes a TIFF, repaints and disarms. Painting and
 * dragging read the image and the path stored by that handler, and closing disarms and frees the
 * wrapper.
 */
using System;
using System.IO;
using System.Windows.Forms;
using BitFactory.Logging;
using DiamondIntegration;
using NorviTo;
using NorviTo.Wrappers;

namespace CaptureExample
{
    /// <summary>
    /// Does the host's part: selects teeth, captures through the wrapper, saves the TIFF in the
    /// current directory, shows the image and drags the saved file.
    /// </summary>
    public class CaptureForm : Form
    {
        /// <summary>
        /// Message number passed to Initialize and matched in WndProc. Both uses must agree, or
        /// driver messages never reach the wrapper.
        /// </summary>
        private const int WM_USER = 0x400;

        private readonly IXrayWrapper _wrapper;
        /// <summary>
        /// Current capture. It is disposed when the next image replaces it and when the form
        /// closes.
        /// </summary>
        private XrayImage _image;
        /// <summary>
        /// Path of the last TIFF written. It stays null until the first image, which keeps
        /// MouseDown from starting a drag.
        /// </summary>
        private string _savedFile;

        private TeethControl teethControl;
        private Panel panelImage;
        private Label labelFile;
        private Button buttonCapture;
        private Button buttonSettings;

        public CaptureForm(IXrayWrapper wrapper)
        {
            _wrapper = wrapper;
            InitializeComponent();
        }

        private void CaptureForm_Load(object sender, EventArgs e)
        {
            var logger = new CompositeLogger();
            _wrapper.Logger = logger;
            AutoExposure.Logger = logger;
            _wrapper.ImageReady += Wrapper_ImageReady;
            // Handle exists by Load, so the wrapper can post its messages to this window.
            _wrapper.Initialize(Handle, WM_USER);
            _wrapper.EnumerateDevices();
        }

        /// <summary>
        /// Hands the driver's messages to the wrapper.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // Only WM_USER goes to the wrapper, with both parameters narrowed to uint. Every
            // message, this one included, still reaches base.WndProc.
            if (m.Msg == WM_USER)
                _wrapper.WndProc((uint)m.WParam.ToInt64(), (uint)m.LParam.ToInt64());
            base.WndProc(ref m);
        }

        private void Wrapper_ImageReady(object sender, DeviceEventArgs e)
        {
            var bitmap = _wrapper.TransferImage(e.DeviceId);
            // The watermark is applied before the bitmap is stored, so both the display and the
            // saved file carry it when the AUTOMATION licence is missing.
            if (!_wrapper.VerifyLicense(e.DeviceId, "AUTOMATION"))
                BitmapUtility.WatermarkBitmap(bitmap);

            _image?.Dispose();
            // Teeth are read from the control when the image arrives, not when the devices were
            // armed.
            _image = new XrayImage
            {
                SerialNumber = _wrapper.GetSerialNumber(e.DeviceId),
                OriginalImage = bitmap,
                AcquisitionDate = DateTime.Now,
                Teeth = teethControl.SelectedTeeth,
                ApplyEnhancement = CaptureSettings.ApplyEnhancement
            };

            // Name is serial, underscore, yyyyMMdd, underscore, HHmmss, then ".tif". Two images
            // from one serial within the same second get the same path.
            _savedFile = Path.Combine(Environment.CurrentDirectory,
                string.Format("{0}_{1:yyyyMMdd_HHmmss}.tif", _image.SerialNumber, _image.AcquisitionDate));
            // FinishedImage is the enhanced image when ApplyEnhancement is set and the original
            // bitmap otherwise.
            TiffWriter.WriteTiff(_image.FinishedImage, _savedFile, _image.Teeth, _image.AcquisitionDate, CaptureSettings.WriteMeasurementLine);

            labelFile.Text = _savedFile;
            panelImage.Invalidate();
            // Disarming after each image makes each Capture click yield a single image.
            _wrapper.DisarmDevices();
        }

        private void buttonCapture_Click(object sender, EventArgs e)
        {
            _wrapper.ArmDevices();
        }

        private void buttonSettings_Click(object sender, EventArgs e)
        {
            using (var dlg = new SettingsDialog())
            {
                dlg.XrayWrapper = _wrapper;
                dlg.ShowDialog(this);
            }
        }

        private void panelImage_Paint(object sender, PaintEventArgs e)
        {
            // Before any capture nothing is drawn, leaving the black panel background.
            if (_image == null)
                return;

            PaintUtility.SetHighQualityPaint(e.Graphics);
            // With true, the image is scaled to fit the panel and centred.
            PaintUtility.DrawBitmapInsideRectangle(e.Graphics, _image.FinishedImage, panelImage.ClientRectangle, true);
        }

        private void panelImage_MouseDown(object sender, MouseEventArgs e)
        {
            if (_savedFile != null)
                panelImage.DoDragDrop(DataObjectHelper.GetDataObject(new[] { _savedFile }), DragDropEffects.Copy);
        }

        private void CaptureForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Disarm runs before Free, then the last image is released.
            _wrapper.DisarmDevices();
            _wrapper.Free();
            _image?.Dispose();
        }

        private void InitializeComponent()
        {
            this.teethControl = new TeethControl();
            this.panelImage = new Panel();
            this.labelFile = new Label();
            this.buttonCapture = new Button();
            this.buttonSettings = new Button();
            this.SuspendLayout();
            // 
            // teethControl
            // 
            this.teethControl.Location = new System.Drawing.Point(12, 12);
            this.teethControl.Name = "teethControl";
            this.teethControl.Size = new System.Drawing.Size(622, 226);
            this.teethControl.TabIndex = 0;
            // 
            // buttonCapture
            // 
            this.buttonCapture.Location = new System.Drawing.Point(12, 250);
            this.buttonCapture.Name = "buttonCapture";
            this.buttonCapture.Size = new System.Drawing.Size(75, 23);
            this.buttonCapture.TabIndex = 1;
            this.buttonCapture.Text = "Capture";
            this.buttonCapture.UseVisualStyleBackColor = true;
            this.buttonCapture.Click += new EventHandler(this.buttonCapture_Click);
            // 
            // buttonSettings
            // 
            this.buttonSettings.Location = new System.Drawing.Point(93, 250);
            this.buttonSettings.Name = "buttonSettings";
            this.buttonSettings.Size = new System.Drawing.Size(75, 23);
            this.buttonSettings.TabIndex = 2;
            this.buttonSettings.Text = "Settings";
            this.buttonSettings.UseVisualStyleBackColor = true;
            this.buttonSettings.Click += new EventHandler(this.buttonSettings_Click);
            // 
            // labelFile
            // 
            this.labelFile.AutoEllipsis = true;
            this.labelFile.Location = new System.Drawing.Point(174, 250);
            this.labelFile.Name = "labelFile";
            this.labelFile.Size = new System.Drawing.Size(460, 23);
            this.labelFile.TabIndex = 3;
            // 
            // panelImage
            // 
            this.panelImage.BackColor = System.Drawing.Color.Black;
            this.panelImage.Location = new System.Drawing.Point(12, 285);
            this.panelImage.Name = "panelImage";
            this.panelImage.Size = new System.Drawing.Size(622, 420);
            this.panelImage.TabIndex = 4;
            this.panelImage.Paint += new PaintEventHandler(this.panelImage_Paint);
            this.panelImage.MouseDown += new MouseEventHandler(this.panelImage_MouseDown);
            // 
            // CaptureForm
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(646, 717);
            this.Controls.Add(this.teethControl);
            this.Controls.Add(this.buttonCapture);
            this.Controls.Add(this.buttonSettings);
            this.Controls.Add(this.labelFile);
            this.Controls.Add(this.panelImage);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "CaptureForm";
            this.Text = "Capture Example";
            this.FormClosed += new FormClosedEventHandler(this.CaptureForm_FormClosed);
            this.Load += new EventHandler(this.CaptureForm_Load);
            this.ResumeLayout(false);
        }
    }
}
