/*
 * A jogging button that draws itself instead of using default painting. It shows a normal image or
 * a pressed image with its text centred over it, and draws everything into an offscreen bitmap
 * first. OnPaint rebuilds that bitmap when the client size changes and redraws it only when _dirty
 * is set, then copies it to the screen. The mouse handlers and the Text setter change state, set
 * _dirty and rely on the next paint to show the change. Magenta pixels in the images are not
 * drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	internal sealed class TpsJoggingButton : TpsControl
	{
		#region Private fields
		/// <summary>
		/// Offscreen buffer sized to ClientSize. It stays null until the first OnPaint and is
		/// replaced whenever the size changes.
		/// </summary>
		private Bitmap _bmpOffscreen;
		/// <summary>
		/// Graphics for _bmpOffscreen. It is recreated together with the buffer and is only valid
		/// while that buffer lives.
		/// </summary>
		private Graphics _gxOffScreen;
		private SolidBrush _solidBrush;
		private Image _img;
		private Image _imgSel;
		private bool _pressed;
		private ImageAttributes _imageAttribute;
		private TpsResourceManager _tpsRM;
		/// <summary>
		/// Set whenever the drawn content may differ from the buffer. OnPaint clears it after
		/// RecreateImage, so unchanged states reuse the buffer.
		/// </summary>
		private bool _dirty;
		#endregion

		public TpsJoggingButton()
		{
			try
			{
				_solidBrush = new SolidBrush(Color.Black);
				_imageAttribute = new ImageAttributes();
				// A colour key range of magenta to magenta makes only exact magenta pixels
				// transparent when the images are drawn through _imageAttribute.
				_imageAttribute.SetColorKey(Color.Magenta, Color.Magenta);
				_tpsRM = new TpsResourceManager();
				_img = new Bitmap(_tpsRM.GetImage("TpsJoystickButton.jpg"));
				_imgSel = new Bitmap(_tpsRM.GetImage("TpsJoystickButtonSel.jpg"));
				_dirty = true;
				_pressed = false;
			}
			catch (Exception generalException)
			{
				ExceptionHelp.GenerateException(this, "TpsJoggingButton", generalException);
			}
		}

		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				try
				{
					// Only a real change marks the button dirty, so setting the same text again
					// causes no redraw.
					if (base.Text != value)
					{
						_dirty = true;
					}
					base.Text = value;
				}
				catch (Exception generalException)
				{
					ExceptionHelp.GenerateException(this, "set Text", generalException);
				}
			}
		}

		private void RecreateImage()
		{
			try
			{
				// The text is measured once to centre it. For example, a 100-pixel-wide button
				// with 40-pixel-wide text gives x = (100 - 40) / 2 = 30.
				SizeF textSize = _gxOffScreen.MeasureString(Text, TpsFont.Font10b);
				if (_pressed)
				{
					// The source rectangle has the client size, so the top-left part of the image
					// is drawn at 1:1 scale without stretching.
					_gxOffScreen.DrawImage(_imgSel, ClientRectangle, 0, 0, ClientRectangle.Width, ClientRectangle.Height, GraphicsUnit.Pixel, _imageAttribute);
					// The pressed text is shifted 1 pixel right and down (30 becomes 31 in the
					// example above), which makes it look pushed in.
					_gxOffScreen.DrawString(Text, TpsFont.Font10b, _solidBrush, (ClientRectangle.Width - textSize.Width) / 2f + 1f, (ClientRectangle.Height - textSize.Height) / 2f + 1f);
				}
				else
				{
					_gxOffScreen.DrawImage(_img, ClientRectangle, 0, 0, ClientRectangle.Width, ClientRectangle.Height, GraphicsUnit.Pixel, _imageAttribute);
					_gxOffScreen.DrawString(Text, TpsFont.Font10b, _solidBrush, (ClientRectangle.Width - textSize.Width) / 2f, (ClientRectangle.Height - textSize.Height) / 2f);
				}
			}
			catch (Exception generalException)
			{
				ExceptionHelp.GenerateException(this, "RecreateImage", generalException);
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				// This guard makes a second Dispose call do nothing, and base.Dispose runs at most
				// once.
				if (!IsDisposed)
				{
					if (disposing)
					{
						_solidBrush.Dispose();
						_imageAttribute.Dispose();
						if (_gxOffScreen != null)
						{
							_gxOffScreen.Dispose();
						}
						if (_bmpOffscreen != null)
						{
							_bmpOffscreen.Dispose();
						}
						if (_img != null)
						{
							_img.Dispose();
						}
						if (_imgSel != null)
						{
							_imgSel.Dispose();
						}
					}
					base.Dispose(disposing);
				}
			}
			catch (Exception generalException)
			{
				ExceptionHelp.GenerateException(this, "Dispose", generalException);
			}
		}

		/// <summary>
		/// Left empty so the background is not erased before each paint. The full-size blit in
		/// OnPaint covers the whole client area, which avoids flicker.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			try
			{
				// The buffer is rebuilt on the first paint and on every resize. The old bitmap and
				// its Graphics are disposed first.
				if (_bmpOffscreen == null || _bmpOffscreen.Size != ClientSize)
				{
					if (_bmpOffscreen != null)
					{
						_bmpOffscreen.Dispose();
					}
					_bmpOffscreen = new Bitmap(ClientSize.Width, ClientSize.Height);
					if (_gxOffScreen != null)
					{
						_gxOffScreen.Dispose();
					}
					_gxOffScreen = Graphics.FromImage(_bmpOffscreen);
					// A new bitmap is blank, so the content must be drawn again even if nothing
					// else changed.
					_dirty = true;
				}
				if (_dirty)
				{
					RecreateImage();
					_dirty = false;
				}
				e.Graphics.DrawImage(_bmpOffscreen, 0, 0);
			}
			catch (Exception generalException)
			{
				ExceptionHelp.HandleException(this, "OnPaint", generalException);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			try
			{
				_pressed = true;
				base.OnMouseDown(e);
				// Refresh paints at once, so the pressed image appears while the button is still
				// held down.
				_dirty = true;
				this.Refresh();
			}
			catch (Exception generalException)
			{
				ExceptionHelp.HandleException(this, "OnMouseDown", generalException);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			try
			{
				_pressed = false;
				base.OnMouseUp(e);
				_dirty = true;
				// Refresh repaints at once, so the released image shows as soon as the button is let go.
				this.Refresh();
			}
			catch (Exception generalException)
			{
				ExceptionHelp.HandleException(this, "OnMouseUp", generalException);
			}
		}
	}
}
