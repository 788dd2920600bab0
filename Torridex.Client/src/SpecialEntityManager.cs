/*
 * Manages the picture frames placed in a chamber scene. It keeps them in a dictionary keyed by
 * gallery scene ID, updates and draws them each frame, and finds the one under the mouse. Once the
 * pointer has rested on a frame, it opens a popup with the matching SpecialGallery entry.
 * PictureFramePickDetection sets the selected frame and starts a DispatcherTimer for each newly
 * hovered frame; OverlapTimer_Tick then calls BeginManage to fill the popup and wire the picture
 * buttons through OpenUrlPicture or OpenPicture. The fields _selectedPictureFrame,
 * _lastSelectedPictureFrame, _lastEventPictureFrame and _overlapTimer carry this state between the
 * render loop, the timer and the mouse handlers, which all read and reset them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Collections.Concurrent;
using System.IO;
using Torridex.Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Graphics = Microsoft.Xna.Framework.Graphics;
using Color = Microsoft.Xna.Framework.Color;
using Torridex.Service.Data;
using Torridex.Mastro;
using Torridex.WebServiceClient;
using System.Windows.Interop;
using System.Windows.Input;
using Microsoft.Win32;

namespace Torridex.Client
{
	/// <summary>
	/// This class handle special entities. Such as special gallery etc.
	/// </summary>
	public class SpecialEntityManager
	{
		/// <summary>
		/// Scene whose renderer, gallery list and content this manager uses. It is set once, in the
		/// constructor.
		/// </summary>
		internal ChamberScene Cs { get; private set; }
		/// <summary>
		/// Same list object as Cs.CloseListSpecialGallery, so changes the scene makes to it show up
		/// here. Frames are matched to entries by GallerySceneId == Gsa.ID.
		/// </summary>
		internal List<SpecialGallery> SpecialGalleryList;

		#region PictureFrame operation
		/// <summary>
		/// Frame hit by the latest pick, or null when the ray hits none.
		/// </summary>
		private PictureFrame _selectedPictureFrame;
		public PictureFrame SelectedPictureFrame
		{
			get { return _selectedPictureFrame; }
		}
		/// <summary>
		/// Frame the popup and its buttons act on. It is the previous pick, or the frame chosen
		/// when the timer fired or the mouse went down.
		/// </summary>
		private PictureFrame _lastSelectedPictureFrame;

		/// <summary>
		/// Keyed by GallerySceneAsset.ID. Enumerating a ConcurrentDictionary does not throw when
		/// entries are added or removed during the loop.
		/// </summary>
		private ConcurrentDictionary<int, PictureFrame> _pictureFrameList;
		internal ConcurrentDictionary<int, PictureFrame> PictureFrameList
		{
			get { return _pictureFrameList; }
		}
		#endregion

		#region Stocks
		private ConcurrentDictionary<int, Texture2D> _textureList;

		private BasicEffect _basicEffect;
		#endregion

		private Popup _popupSpecialOverlap;
		private PictureFrameContent _pfc;
		/// <summary>
		/// One-shot timer for the hover delay; null when no hover is pending.
		/// </summary>
		private DispatcherTimer _overlapTimer;
		/// <summary>
		/// Frame hidden while the popup is open; the popup's Closed handler restores it.
		/// </summary>
		private PictureFrame _lastEventPictureFrame;

		#region Constructor, Unload Asset

		public SpecialEntityManager(ChamberScene cs)
		{
			Cs = cs;
			SpecialGalleryList = Cs.CloseListSpecialGallery;
			_pictureFrameList = new ConcurrentDictionary<int, PictureFrame>();

			// Stocks
			_textureList = new ConcurrentDictionary<int, Texture2D>();

			// SpecialOverlap
			_popupSpecialOverlap = new Popup();
			_popupSpecialOverlap.AllowsTransparency = true;
			// With StaysOpen false, a click outside closes the popup, which raises Closed.
			_popupSpecialOverlap.StaysOpen = false;
			var ui = new ChamberContent(Cs);
			_pfc = new PictureFrameContent();
			// Each button acts on _lastSelectedPictureFrame as it is when clicked, not as it was
			// when the handler was attached.
			_pfc.ButtonSetPicture.Click += (sender, e) => SetPicture();
			_pfc.ButtonDeletePicture.Click += (sender, e) =>
			{
				var sg = GetSpecialGallery();
				// Deleting is refused when the frame's ZPictureFrame is locked or no gallery entry
				// matches. The request names the current chamber, its channel and the gallery
				// Number.
				if (sg != null && (_lastSelectedPictureFrame == null || !_lastSelectedPictureFrame.ZPictureFrame.Lock))
					Net.Current.DeleteGalleryPicture(GlobalDataSingleton.GetInstance().CurrentChamber.Id, GlobalDataSingleton.GetInstance().CurrentChamber.ChannelId, sg.Number);
			};
			_pfc.ButtonSetAllPictures.Click += (sender, e) => PictureFrameAllSettings.Show(this);
			ui.Children.Add(_pfc);
			_popupSpecialOverlap.Child = ui;
			// Undoes what OverlapTimer_Tick did on opening: the frame becomes visible again and
			// un-highlighted.
			_popupSpecialOverlap.Closed += (sender, e) =>
				{
					if (_lastEventPictureFrame != null)
					{
						_lastEventPictureFrame.Highlight(false);
						_lastEventPictureFrame.Visabled = true;
						_pictureFrameList[_lastEventPictureFrame.Index] = _lastEventPictureFrame;
						_lastEventPictureFrame = null;
					}
				};
		}

		internal void UnloadAsset()
		{
			// Only releases each frame's assets; the entries stay in the dictionary.
			foreach (var item in this._pictureFrameList)
			{
				item.Value.UnloadAsset();
			}
		}
		#endregion

		#region Update, Render

		internal void Update(Camera camera)
		{
			foreach (var item in this._pictureFrameList)
			{
				item.Value.Update(camera);
			}
		}
		internal void Render()
		{
			// The effect is created on the first Render, once the graphics device exists, and
			// reused on every later frame.
			_basicEffect = _basicEffect ?? new BasicEffect(Cs.Renderer.GraphicsDevice);
			foreach (var item in this._pictureFrameList)
			{
				item.Value.Render(_basicEffect);
			}
		}
		#endregion

		#region AddPictureFrame, RemovePictureFrame

		internal void AddPictureFrame(GallerySceneAsset gsa, Stream stream)
		{
			var pf = new PictureFrame(Cs, gsa, stream);
			// The assets are loaded before the frame is added, so a frame is loaded before Render
			// can reach it.
			pf.LoadAsset();
			// TryAdd returns false if the ID is already present; the existing frame then stays and
			// the new one is not stored.
			_pictureFrameList.TryAdd(gsa.ID, pf);

			// If gsa was used for webBrowser, show this.
			if (gsa.OnClickFunc == OnClickCall.WebBrowser && gsa.WebBrowserUrl != null)
			{
				// Only WebBrowser and ShowPicture assets with a URL get embedded media. Every
				// other case leaves the entry's EmbeddedMedia as it was, and nothing happens when
				// no entry matches the ID.
				var sg = SpecialGalleryList.FirstOrDefault(a => a.GallerySceneId == gsa.ID);
				if (sg != null)
				{
					sg.EmbeddedMedia = new WebBrowserMedia("autostart", gsa.WebBrowserUrl, 0, 0, 0, 0);
				}
			}
			// If gsa is just a picture, but src is set, show this src.
			else if (gsa.OnClickFunc == OnClickCall.ShowPicture && gsa.WebBrowserUrl != null)
			{
				var sg = SpecialGalleryList.FirstOrDefault(a => a.GallerySceneId == gsa.ID);
				if (sg != null)
				{
					sg.EmbeddedMedia = new PictureMedia(gsa.WebBrowserUrl, 0, 0, 0, 0);
				}
			}
		}

		internal void RemovePictureFrame(int index)
		{
			PictureFrame pictureFrame;
			// A missing index does nothing; a removed frame has its assets released.
			if (_pictureFrameList.TryRemove(index, out pictureFrame))
			{
				pictureFrame.UnloadAsset();
			}
		}
		#endregion

		#region PickDetection

		/// <summary>
		/// spacing comes in as the distance of a hit found elsewhere, or null. A frame wins when
		/// its PickDetection changed minDist and, if spacing was given, the new minDist is below
		/// spacing. Example: with spacing 10 and frames hit at 12 then 8, the first sets minDist to
		/// 12 but fails 12 &lt; 10; the second sets 8 and wins, so spacing returns as 8.
		/// </summary>
		internal void PictureFramePickDetection(Ray ray, ref float? spacing)
		{
			// Find closist specialGallery
			float? minDist = null;
			int? pfId = null;
			foreach (var item in this._pictureFrameList)
			{
				// Only a frame nearer than those before it changes minDist.
				var before = minDist;
				item.Value.PickDetection(ray, ref  minDist);
				if (spacing == null)
				{
					if (minDist != before)
					{
						pfId = item.Key;
					}
				}
				else
				{
					if (minDist != before)
					{
						if (minDist < spacing)
						{
							pfId = item.Key;
						}
					}
				}
			}
			// spacing is left unchanged when no frame won.
			if (pfId != null)
			{
				spacing = minDist;
			}

			if (pfId != null)
			{
				_selectedPictureFrame = this._pictureFrameList[(int)pfId];
			}
			else
			{
				_selectedPictureFrame = null;
			}

			// update
			foreach (var item in _pictureFrameList)
			{
				// Every frame is un-highlighted first, so at most one is highlighted after the
				// pick.
				item.Value.Highlight(false);
			}

			if (_selectedPictureFrame != null)
			{
				_selectedPictureFrame.Highlight(true);
				_pictureFrameList[(int)pfId] = _selectedPictureFrame;
			}

			// lastSelectedPictureFrame
			if (_selectedPictureFrame != null)
			{
				// A newly hovered frame restarts the hover delay; staying on the same frame leaves
				// the running timer alone.
				if (_selectedPictureFrame != _lastSelectedPictureFrame)
				{
					// mouse enter
					// Start timer to show SpecialOverlap by specialGallery overlapTime
					if (_overlapTimer != null)
					{
						_overlapTimer.Tick -= this.OverlapTimer_Tick;
					}
					_overlapTimer = new DispatcherTimer();
					var sg = SpecialGalleryList.FirstOrDefault(a => a.GallerySceneId == _selectedPictureFrame.Gsa.ID);
					// The delay is the gallery entry's OverlapTime in milliseconds. With no entry
					// it is 0, so the timer fires at the dispatcher's first chance.
					_overlapTimer.Interval = TimeSpan.FromMilliseconds(sg == null ? 0 : sg.OverlapTime);
					_overlapTimer.Tick += this.OverlapTimer_Tick;
					_overlapTimer.Start();
				}
			}
			else
			{
				// mouse leave
				if (_overlapTimer != null)
				{
					// Leaving all frames cancels any pending popup.
					_overlapTimer.Stop();
					_overlapTimer.Tick -= this.OverlapTimer_Tick;
				}
				_overlapTimer = null;

				if (_lastSelectedPictureFrame != null)
				{
					// Deletes the <Object>.jpg snapshot that BeginManage writes into
					// AppPath.Chamber for the frame just left.
					if (File.Exists(Path.Combine(AppPath.Chamber, _lastSelectedPictureFrame.Gsa.Object + ".jpg")))
					{
						DirectoryInfo di = new DirectoryInfo(AppPath.Chamber);
						foreach (var item in di.EnumerateFiles(_lastSelectedPictureFrame.Gsa.Object + ".jpg"))
						{
							item.Delete();
						}
					}
				}
			}

			// Remembered so the next pick can tell a new frame from the same one.
			_lastSelectedPictureFrame = _selectedPictureFrame;
		}
		#endregion

		/// <summary>
		/// Shows the control matching the media type and nothing for other types. Both controls
		/// start collapsed, because BeginManage collapses them.
		/// </summary>
		private static void EmbeddedMediaHandle(ChamberContent ui, SpecialGallery sg, EmbeddedMedia em)
		{
			if (em is PictureMedia)
			{
				ui.MediaElement.Visibility = Visibility.Visible;
			}
			else if (em is WebBrowserMedia)
			{
				ui.WebBrowserContainer.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// OnClick function OpenUrlPicture. Open a SpecialOverlap and show url-picture on center-picture-container.
		/// </summary>
		/// <param name="ui"></param>
		/// <param name="sg">SpecialGallery</param>
		private void OpenUrlPicture(ChamberContent ui, SpecialGallery sg)
		{
			ui.ButtonPictureOpen.Visibility = Visibility.Visible;
			// One handler per button: the one set for the frame shown before is taken off.
			ui.ButtonPictureOpen.Click -= _pictureOpenClick;
			// The handler closes over sg, so a click opens this gallery's DirectLink. It reads
			// _selectedPictureFrame at click time for the window name and title.
			_pictureOpenClick = (sender, e) =>
			{
				if (sg.EmbeddedMedia is PictureMedia)
				{
					var pm = sg.EmbeddedMedia as PictureMedia;
					if (pm.DirectLink != null)
					{
						// Queued on MainWindow's dispatcher. Any exception from WebContent.Show is
						// written to the log instead of leaving the handler.
						MainWindow.Instance.Dispatcher.BeginInvoke(new Action(() =>
						{
							try
							{
								// Gsa.Object serves as both instance name and title, so each
								// object keeps one reused 800x600 web panel.
								WebContent.Show(_selectedPictureFrame.Gsa.Object, _selectedPictureFrame.Gsa.Object, pm.DirectLink, 800, 600);
							}
							catch (Exception ex)
							{
								Torridex.Service.LogFile.WriteLine(ex.ToString());
							}
						}
						));
					}
				}
			};
			ui.ButtonPictureOpen.Click += _pictureOpenClick;
			ui.ButtonPictureDownload.Visibility = Visibility.Visible;
			ui.ButtonPictureDownload.Click -= _pictureDownloadClick;
			_pictureDownloadClick = (sender, e) =>
			{
				#region ButtonPictureDownload_Click

				// The user picks an .mfp file, which is decrypted with the key matching its
				// PublicKey. The result replaces the gallery's embedded media file.
				OpenFileDialog fileDialog = new OpenFileDialog();
				fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
				fileDialog.Filter = "MF Picture (*.mfp)|*.mfp";
				if (fileDialog.ShowDialog() == true)
				{
					MFPicture mfp = null;
					using (FileStream fs = new FileStream(fileDialog.FileName, FileMode.Open, FileAccess.Read))
					{
						mfp = new MFPicture();
						mfp.Open(fs);
						NetCryptography enco = Net.Current.GetCryptography(mfp.PublicKey);
						// A picture for a key this client does not hold cannot be read.
						if (enco == null) mfp = null; else mfp.Decryption(enco);
					}

					if (mfp != null)
					{
						// The same temp file, sg.png, is overwritten each time.
						string tempFilename = Path.Combine(Path.GetTempPath(), "sg.png");
						mfp.SaveFile(tempFilename);

						// Path.Combine returns Url alone when Url is rooted. IsInsideZonePath then
						// decides whether the copy happens.
						string filename = Path.Combine(AppPath.Chamber, sg.EmbeddedMedia.Url);

						// copy tempFilename to the embedded media file of the gallery
						if (IsInsideZonePath(filename))
						{
							Directory.CreateDirectory(Path.GetDirectoryName(filename));
							// Overwrites any existing file, then tells the server the gallery uses
							// that Url.
							File.Copy(tempFilename, filename, true);
							Net.Current.UpdateGalleryData(sg, sg.EmbeddedMedia.Url);
						}
					}
				}
				#endregion
			};
			ui.ButtonPictureDownload.Click += _pictureDownloadClick;
		}

		/// <summary>
		/// OnClick function OpenPicture. Open a SpecialOverlap and show picture on center-picture-container.
		/// </summary>
		/// <param name="ui"></param>
		/// <param name="sg">SpecialGallery</param>
		private RoutedEventHandler _pictureOpenClick, _pictureDownloadClick;

		/// <summary>
		/// Same download handling as OpenUrlPicture, but the open button stays collapsed.
		/// </summary>
		private void OpenPicture(ChamberContent ui, SpecialGallery sg)
		{
			ui.ButtonPictureDownload.Visibility = Visibility.Visible;
			ui.ButtonPictureDownload.Click -= _pictureDownloadClick;
			_pictureDownloadClick = (sender, e) =>
			{
				#region ButtonPictureDownload_Click

				OpenFileDialog fileDialog = new OpenFileDialog();
				fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
				fileDialog.Filter = "MF Picture (*.mfp)|*.mfp";
				if (fileDialog.ShowDialog() == true)
				{
					MFPicture mfp = null;
					using (FileStream fs = new FileStream(fileDialog.FileName, FileMode.Open, FileAccess.Read))
					{
						mfp = new MFPicture();
						mfp.Open(fs);
						NetCryptography enco = Net.Current.GetCryptography(mfp.PublicKey);
						// A picture for a key this client does not hold cannot be read.
						if (enco == null) mfp = null; else mfp.Decryption(enco);
					}

					if (mfp != null)
					{
						string tempFilename = Path.Combine(Path.GetTempPath(), "sg.png");
						mfp.SaveFile(tempFilename);

						string filename = Path.Combine(AppPath.Chamber, sg.EmbeddedMedia.Url);

						// copy tempFilename to the embedded media file of the gallery
						if (IsInsideZonePath(filename))
						{
							Directory.CreateDirectory(Path.GetDirectoryName(filename));
							File.Copy(tempFilename, filename, true);
							Net.Current.UpdateGalleryData(sg, sg.EmbeddedMedia.Url);
						}
					}
				}
				#endregion
			};
			ui.ButtonPictureDownload.Click += _pictureDownloadClick;
		}

		private static bool IsInsideZonePath(string path)
		{
			// Example: with AppPath.Chamber "C:\Game\Chamber", basePath becomes
			// "C:\Game\Chamber\", and "C:\Game\Chamber\..\x.png" resolves to "C:\Game\x.png", so
			// the result is false. An empty Chamber falls back to the current directory.
			string basePath = Path.GetFullPath(string.IsNullOrEmpty(AppPath.Chamber) ? "." : AppPath.Chamber);
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				basePath += Path.DirectorySeparatorChar;
			}
			// The trailing separator keeps a sibling folder such as "Chamber2" from matching the
			// base "Chamber". The comparison ignores case.
			return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}

		#region BeginManage, EndManage

		/// <summary>
		/// Prepares the popup for _lastSelectedPictureFrame and returns that frame. It returns null
		/// when there is no frame or no matching gallery entry.
		/// </summary>
		private PictureFrame BeginManage(ChamberContent ui)
		{
			PictureFrame pickedPictureFrame = null;
			if (_lastSelectedPictureFrame != null)
			{
				// The 400x300 snapshot is written once and kept until the mouse leaves all frames.
				if (File.Exists(Path.Combine(AppPath.Chamber, _lastSelectedPictureFrame.Gsa.Object + ".jpg")) == false)
				{
					_lastSelectedPictureFrame.SaveAsJpeg(Path.Combine(AppPath.Chamber, _lastSelectedPictureFrame.Gsa.Object + ".jpg"), 400, 300);
				}

				#region Get user choosen SpecialGallery
				// The matching gallery entry is handed to the frame's SpecialGalleryManager.
				var result = SpecialGalleryList.FirstOrDefault(IsLastSelectedGallery);
				if (result != null)
				{
					_lastSelectedPictureFrame.SpecialGalleryManager.SpecialGallery = result;
				}
				#endregion

				var sg = GetSpecialGallery();
				// A frame with no gallery entry has nothing to show.
				if (sg == null) return null;
				// All four media controls are collapsed first, so nothing from the frame shown
				// before stays visible.
				ui.ButtonPictureOpen.Visibility = ui.ButtonPictureDownload.Visibility = ui.MediaElement.Visibility = ui.WebBrowserContainer.Visibility = Visibility.Collapsed;
				ui.TextBlockPictureTitle.Text = sg.Title;
				ui.TextBlockPictureDescription.Text = sg.Description;
				if (sg.EmbeddedMedia != null)
				{
					EmbeddedMediaHandle(ui, sg, sg.EmbeddedMedia);
					// PictureOpen and ShowPicture wire the buttons; any other OnClickFunc shows
					// the media with no buttons.
					switch (sg.OnClickFunc)
					{
						case OnClickCall.PictureOpen:
							OpenUrlPicture(ui, sg);
							break;
						case OnClickCall.ShowPicture:
							OpenPicture(ui, sg);
							break;
						default:
							break;
					}
				}

				pickedPictureFrame = _lastSelectedPictureFrame;
				_pictureFrameList.AddOrUpdate(_lastSelectedPictureFrame.Index, _lastSelectedPictureFrame, (key, item) => { return _lastSelectedPictureFrame; });
			}

			return pickedPictureFrame;
		}

		// Special overlap popup
		internal void CloseSpecialOverlap(bool force)
		{
			// Closing raises the Closed handler, which restores the hidden frame.
			if (_popupSpecialOverlap.IsOpen)
				_popupSpecialOverlap.IsOpen = false;
		}
		#endregion

		#region Get specialGallery
		private SpecialGallery GetSpecialGallery()
		{
			SpecialGallery result = null;

			if (_lastSelectedPictureFrame != null)
			{
				// Returns the first entry whose GallerySceneId matches, or null with no frame or
				// no match.
				result = SpecialGalleryList.FirstOrDefault(a => a.GallerySceneId == _lastSelectedPictureFrame.Gsa.ID);
			}

			return result;
		}
		#endregion

		/// <summary>
		/// A picture of one's own for the frame shown (not when locked): kept as the frame's picture
		/// in the chamber folder, its name sent to the server.
		/// </summary>
		private void SetPicture()
		{
			var sg = GetSpecialGallery();
			// Checked before the file dialog opens.
			if (sg == null || _lastSelectedPictureFrame.ZPictureFrame.Lock) return;
			var fileDialog = new OpenFileDialog { Filter = "Picture (*.png;*.jpg)|*.png;*.jpg" };
			if (fileDialog.ShowDialog() != true) return;
			// The copy is always named <Object>.png in AppPath.Chamber and overwrites any earlier
			// one. Only the file name goes to the server.
			var filename = Path.Combine(AppPath.Chamber, _lastSelectedPictureFrame.Gsa.Object + ".png");
			File.Copy(fileDialog.FileName, filename, true);
			Net.Current.UpdateGalleryData(sg, Path.GetFileName(filename));
		}

		internal void LockAll()
		{
			// With both selections cleared, BeginManage returns null, so no popup opens until a
			// new frame is picked.
			this._lastSelectedPictureFrame = null;
			this._selectedPictureFrame = null;

			foreach (var key in this._pictureFrameList.Keys)
			{
				var item = this._pictureFrameList[key];
				// Lock also blocks SetPicture and picture deletion.
				item.ZPictureFrame.Lock = true;
				this._pictureFrameList[key] = item;
			}
		}

		internal void UnlockAll()
		{
			foreach (var key in this._pictureFrameList.Keys)
			{
				var item = this._pictureFrameList[key];
				item.ZPictureFrame.Lock = false;
				this._pictureFrameList[key] = item;
			}
		}

		internal void DeactivatedHandle()
		{
			CloseSpecialOverlap(false);
		}

		#region Event

		/// <summary>
		/// _overlapTimer count to specialGallery's OverlapTime, open SpecialOverlap.
		/// </summary>
		private void OverlapTimer_Tick(object sender, EventArgs e)
		{
			// One-shot: the timer stops and detaches itself before anything else runs.
			_overlapTimer.Stop();
			_overlapTimer.Tick -= OverlapTimer_Tick;
			_overlapTimer = null;
			if (_selectedPictureFrame != null)
			{
				_lastSelectedPictureFrame = _selectedPictureFrame;
			}

			// _pfc.ChamberContentInstance is the content that gets filled in. A null result leaves
			// the popup closed.
			var pickedPictureFrame = this.BeginManage(_pfc.ChamberContentInstance);
			if (pickedPictureFrame != null)
			{
				_lastEventPictureFrame = pickedPictureFrame;
				_lastEventPictureFrame.Highlight(false);
				// The frame is hidden while the popup shows its content.
				_lastEventPictureFrame.Visabled = false;
				_pictureFrameList[_lastEventPictureFrame.Index] = _lastEventPictureFrame;
				_popupSpecialOverlap.PlacementTarget = MainWindow.Instance;
				// The popup is placed to the right of the main window.
				_popupSpecialOverlap.Placement = PlacementMode.Right;

				_popupSpecialOverlap.IsOpen = true;

				// Fades from 0 to 1 and scales from 0.5 to 1 over 300 ms. The storyboard is handed
				// to _pfc rather than started here.
				var sb = new Storyboard();
				{
					var animation = new DoubleAnimation(0.0, 1.0, TimeSpan.FromMilliseconds(300));
					Storyboard.SetTargetProperty(animation, new PropertyPath("Opacity", 0));
					Storyboard.SetTarget(animation, _pfc);
					sb.Children.Add(animation);
				}
				{
					var animation = new DoubleAnimation(0.5, 1.0, TimeSpan.FromMilliseconds(300));
					Storyboard.SetTargetProperty(animation, new PropertyPath("RenderTransform.ScaleX", 0));
					Storyboard.SetTarget(animation, _pfc);
					sb.Children.Add(animation);
				}
				{
					var animation = new DoubleAnimation(0.5, 1.0, TimeSpan.FromMilliseconds(300));
					Storyboard.SetTargetProperty(animation, new PropertyPath("RenderTransform.ScaleY", 0));
					Storyboard.SetTarget(animation, _pfc);
					sb.Children.Add(animation);
				}
				_pfc.PopupStoryboard = sb;
				_lastSelectedPictureFrame = pickedPictureFrame;
			}
		}

		internal void Renderer_MouseDown(object sender, MouseEventArgs e)
		{
			// A click before the delay ends cancels the pending popup but still binds the gallery
			// entry to the clicked frame.
			if (_overlapTimer != null)
			{
				_overlapTimer.Stop();
				_overlapTimer.Tick -= this.OverlapTimer_Tick;

				if (_selectedPictureFrame != null)
				{
					_lastSelectedPictureFrame = _selectedPictureFrame;
				}

				if (_lastSelectedPictureFrame != null)
				{
					#region Get user choosen SpecialGallery
					var result = SpecialGalleryList.FirstOrDefault(IsLastSelectedGallery);
					if (result != null)
					{
						_lastSelectedPictureFrame.SpecialGalleryManager.SpecialGallery = result;
					}
					#endregion
				}

				_lastSelectedPictureFrame.Highlight(false);

				_overlapTimer = null;
			}
		}

		private void Renderer_MouseLeave(object sender, MouseEventArgs e)
		{
			if(sender==null)
			{
				return;
			}
			var senderType = sender.GetType();
			// Only leaving the renderer itself, recognised by its type name TorridexRenderer,
			// cancels the pending popup.
			if (_overlapTimer != null && sender != null && senderType.Name == "TorridexRenderer")
			{
				_overlapTimer.Stop();
				_overlapTimer.Tick -= this.OverlapTimer_Tick;
				_overlapTimer = null;
			}
		}

		internal void Renderer_Deactivated(object sender, EventArgs e)
		{
			// Losing activation cancels a pending popup the same way.
			if (_overlapTimer != null)
			{
				_overlapTimer.Stop();
				_overlapTimer.Tick -= this.OverlapTimer_Tick;
				_overlapTimer = null;
			}
		}

		private bool IsLastSelectedGallery(SpecialGallery a)
		{
			// Reads _lastSelectedPictureFrame, so callers check that it is non-null first.
			return a.GallerySceneId == _lastSelectedPictureFrame.Gsa.ID;
		}
		#endregion
	}
}
