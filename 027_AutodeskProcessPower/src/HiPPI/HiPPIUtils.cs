/*
 * Helpers for monitor DPI, image scaling, icon handles and dark-theme recoloring of bitmaps. The
 * DPI getters pass a monitor handle straight to native calls, and the fixed 96 values give the
 * baseline that a measured DPI is compared against. StretchBitmap resizes by factor or to exact
 * pixels. GetIcon and DestoryIconHandle are meant to be used as a pair around a native icon
 * handle. When the current palette theme is dark, ImageUtils recolors white pixels in place to the
 * theme's input background color. It does this either for whole regions, through NeedChange and
 * IsMatched, or by a two-color swap.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.SupportPartsCatalog;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.HiPPI
{
	public static partial class HiPPiUtils
	{
		public static unsafe uint GetMonitorDpiX(IntPtr hMonitor)
		{
			return NativeMethods.GetDpiX((HMONITOR__*)hMonitor.ToPointer());
		}

		public static unsafe uint GetMonitorDpiY(IntPtr hMonitor)
		{
			return NativeMethods.GetDpiY((HMONITOR__*)hMonitor.ToPointer());
		}

		public static unsafe double GetMonitorDpiXScale(IntPtr hMonitor)
		{
			return NativeMethods.GetDpiXScale((HMONITOR__*)hMonitor.ToPointer());
		}

		public static unsafe double GetMonitorDpiYScale(IntPtr hMonitor)
		{
			return NativeMethods.GetDpiYScale((HMONITOR__*)hMonitor.ToPointer());
		}

		/// <summary>
		/// 96 is the Windows logical DPI at 100% scaling.
		/// </summary>
		public static uint GetMonitorStandardDpiX()
		{
			return 96U;
		}

		public static uint GetMonitorStandardDpiY()
		{
			return 96U;
		}

		/// <summary>
		/// Pixel sizes are truncated toward zero, so 16 px at scale 1.3 gives 20.8 and becomes 20.
		/// </summary>
		public static Image StretchBitmap(Image sourceImage, double scaleX, double scaleY)
		{
			if (null == sourceImage)
			{
				return null;
			}
			int newHeight;
			int newWidth = (int)(sourceImage.Width * scaleX);
			newHeight = (int)(sourceImage.Height * scaleY);
			return StretchBitmap(sourceImage, newWidth, newHeight);
		}

		/// <summary>
		/// A width of zero or less, or an unchanged size, returns the caller's own instance rather
		/// than a copy, so callers must not dispose the result separately in those cases.
		/// </summary>
		public static Image StretchBitmap(Image sourceImage, int newWidth, int newHeight)
		{
			if (null == sourceImage)
			{
				return null;
			}
			Image functionReturnValue;
			if (newWidth > 0)
			{
				if (newWidth == sourceImage.Width && newHeight == sourceImage.Height)
				{
					return sourceImage;
				}
				Rectangle rect = new Rectangle(0, 0, newWidth, newHeight);
				Rectangle rect2 = rect;
				Bitmap scaledImage = new Bitmap(newWidth, newHeight);
				float horzRes = sourceImage.HorizontalResolution;
				float vertRes = sourceImage.VerticalResolution;
				// Copying the source resolution keeps the physical size in step with the pixel
				// size, so DPI-aware drawing treats the scaled image like the original.
				scaledImage.SetResolution(horzRes, vertRes);
				Graphics graph = null;
				try
				{
					graph = Graphics.FromImage(scaledImage);
					// SourceCopy overwrites destination pixels, including alpha, instead of
					// blending them, so transparent areas stay transparent.
					graph.CompositingMode = CompositingMode.SourceCopy;
					graph.CompositingQuality = CompositingQuality.HighQuality;
					graph.InterpolationMode = InterpolationMode.HighQualityBicubic;
					graph.SmoothingMode = SmoothingMode.HighQuality;
					graph.PixelOffsetMode = PixelOffsetMode.HighQuality;
					int width = sourceImage.Width;
					int height = sourceImage.Height;
					graph.DrawImage(sourceImage, rect2, 0, 0, width, height, GraphicsUnit.Pixel);
				}
				finally
				{
					graph?.Dispose();
				}
				functionReturnValue = scaledImage;
			}
			else
			{
				functionReturnValue = sourceImage;
			}
			return functionReturnValue;
		}

		/// <summary>
		/// Returns null when GetImageHandle gives no handle. Icon.FromHandle does not take
		/// ownership of the handle, so release it through DestoryIconHandle when done.
		/// </summary>
		public static Icon GetIcon(string sResId)
		{
			Icon functionReturnValue;
			IntPtr hIcon = GetImageHandle(sResId);
			if (hIcon == IntPtr.Zero)
			{
				functionReturnValue = null;
			}
			else
			{
				Icon res = Icon.FromHandle(hIcon);
				functionReturnValue = res;
			}
			return functionReturnValue;
		}

		public static unsafe void DestoryIconHandle(Icon icon)
		{
			if (null != icon)
			{
				IntPtr hIcon = icon.Handle;
				NativeMethods.DestroyIcon((HICON__*)hIcon.ToPointer());
			}
		}
	}

	public static partial class ImageUtils
	{
		/// <summary>
		/// Does nothing in a light theme or when no theme is set. Otherwise it replaces white, and
		/// the pixels next to white, with the theme's input background color.
		/// </summary>
		public static void ChangeBackgroundColor(Bitmap image)
		{
			Autodesk.Windows.Palettes.PaletteTheme them = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;
			if (null != them && them.IsDark)
			{
				Color toBeChangedClr = Color.White;
				System.Windows.Media.Color dkClr = them.TextInputActiveBackgroundTopColor;
				Color newClr = Color.FromArgb(dkClr.A, dkClr.R, dkClr.G, dkClr.B);
				ChangeBackgroundColor(toBeChangedClr, newClr, image);
			}
		}

		/// <summary>
		/// Positions are gathered in a first pass and written only afterwards. Without this, pixels
		/// recolored early would change the neighbour checks for later ones.
		/// </summary>
		public static void ChangeBackgroundColor(Color oldClr, Color newClr, Bitmap image)
		{
			int width = image.Width;
			int height = image.Height;
			List<int> xPos = new List<int>();
			List<int> yPos = new List<int>();
			for (int i = 0; i < width; i++)
			{
				for (int j = 0; j < height; j++)
				{
					if (NeedChange(i, j, width, height, oldClr, image))
					{
						xPos.Add(i);
						yPos.Add(j);
					}
				}
			}
			for (int i = 0; i < xPos.Count; i++)
			{
				int yO = yPos[i];
				int xO = xPos[i];
				image.SetPixel(xO, yO, newClr);
			}
		}

		/// <summary>
		/// In a dark theme this is a two-color swap: exact opaque white becomes the theme
		/// background, and every other pixel, including transparent ones, becomes white.
		/// </summary>
		public static void ChangeSizeImageColors(Bitmap image)
		{
			if (null != image)
			{
				Autodesk.Windows.Palettes.PaletteTheme thm = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;
				if (null != thm && thm.IsDark)
				{
					System.Windows.Media.Color dkClrMedia = thm.TextInputActiveBackgroundTopColor;
					Color dkClr = Color.FromArgb(dkClrMedia.A, dkClrMedia.R, dkClrMedia.G, dkClrMedia.B);
					int width = image.Width;
					int height = image.Height;
					Color pixelClr = Color.White;
					for (int i = 0; i < width; i++)
					{
						for (int j = 0; j < height; j++)
						{
							pixelClr = image.GetPixel(i, j);
							if (IsMatched(pixelClr, Color.White))
							{
								image.SetPixel(i, j, dkClr);
							}
							else
							{
								Color orClr = Color.White;
								image.SetPixel(i, j, orClr);
							}
						}
					}
				}
			}
		}

		public static unsafe void DeleteObject(IntPtr hBitmap)
		{
			NativeMethods.DeleteObject(hBitmap.ToPointer());
		}

		/// <summary>
		/// Traced through both loop passes, this checks the pixel at (i, j) itself on the first
		/// pass. On the second pass it checks its left, right, upper and lower neighbours, skipping
		/// any that lie outside the image. So a pixel qualifies if it or any 4-neighbour matches.
		/// For j = 0, for example, pos + size reaches 1 after pass one and 2 after pass two, which
		/// ends the loop.
		/// </summary>
		private static bool NeedChange(int i, int j, int width, int height, Color toBeChangedClr, Bitmap image)
		{
			int size;
			Color comparedClr = Color.Black;
			size = j;
			int z = j;
			int k = i - j;
			int pos = -j;
			while (true)
			{
				if (i >= pos + size)
				{
					comparedClr = image.GetPixel(k + z, j);
					if (IsMatched(toBeChangedClr, comparedClr))
					{
						return true;
					}
				}
				if (k + size < width)
				{
					comparedClr = image.GetPixel(k + size, j);
					if (IsMatched(toBeChangedClr, comparedClr))
					{
						return true;
					}
				}
				if (j >= pos + size)
				{
					comparedClr = image.GetPixel(i, z);
					if (IsMatched(toBeChangedClr, comparedClr))
					{
						return true;
					}
				}
				if (size < height)
				{
					comparedClr = image.GetPixel(i, size);
					if (IsMatched(toBeChangedClr, comparedClr))
					{
						return true;
					}
				}
				z--;
				size++;
				if (pos + size > 1)
				{
					return false;
				}
			}
		}

		/// <summary>
		/// All four channels must be equal. A white pixel with a different alpha, such as
		/// transparent white, does not match.
		/// </summary>
		private static bool IsMatched(Color clr1, Color clr2)
		{
			bool functionReturnValue = false;
			if (clr1.A == clr2.A && clr1.R == clr2.R && clr1.G == clr2.G && clr1.B == clr2.B)
			{
				functionReturnValue = true;
			}
			return functionReturnValue;
		}
	}
}
