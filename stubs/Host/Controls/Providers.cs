// Stand-in for the host IDE's component providers: help topics, the global image list (with its progress animation images) and tool tips.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace Quest.Toad.Controls
{
	/// <summary>Gives each control a help file and topic; F1 on the control opens that topic.</summary>
	[ProvideProperty("HelpFile", typeof(Control))]
	[ProvideProperty("HelpTopic", typeof(Control))]
	[ProvideProperty("HelpString", typeof(Control))]
	public class HelpTopicProvider : Component, IExtenderProvider
	{
		private readonly Dictionary<Control, string> _files = new Dictionary<Control, string>();
		private readonly Dictionary<Control, string> _topics = new Dictionary<Control, string>();
		private readonly Dictionary<Control, string> _strings = new Dictionary<Control, string>();
		private readonly HashSet<Control> _hooked = new HashSet<Control>();

		public HelpTopicProvider()
		{
		}

		public HelpTopicProvider(IContainer container)
		{
			if (container != null)
			{
				container.Add(this);
			}
		}

		public bool CanExtend(object extendee)
		{
			return extendee is Control;
		}

		public string GetHelpFile(Control control)
		{
			string value;
			return control != null && _files.TryGetValue(control, out value) ? value : null;
		}

		public void SetHelpFile(Control control, string value)
		{
			if (control == null) return;
			_files[control] = value;
			Hook(control);
		}

		public string GetHelpTopic(Control control)
		{
			string value;
			return control != null && _topics.TryGetValue(control, out value) ? value : null;
		}

		public void SetHelpTopic(Control control, string value)
		{
			if (control == null) return;
			_topics[control] = value;
			Hook(control);
		}

		public string GetHelpString(Control control)
		{
			string value;
			return control != null && _strings.TryGetValue(control, out value) ? value : null;
		}

		public void SetHelpString(Control control, string value)
		{
			if (control == null) return;
			_strings[control] = value;
			Hook(control);
		}

		private void Hook(Control control)
		{
			if (_hooked.Add(control))
			{
				control.HelpRequested += OnHelpRequested;
			}
		}

		private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
		{
			// The nearest control (itself or a parent) with a help file and topic answers.
			for (Control control = sender as Control; control != null; control = control.Parent)
			{
				string file = GetHelpFile(control);
				string topic = GetHelpTopic(control);
				string text = GetHelpString(control);
				if (!string.IsNullOrEmpty(file))
				{
					if (string.IsNullOrEmpty(topic))
						System.Windows.Forms.Help.ShowHelp(control, file);
					else
						System.Windows.Forms.Help.ShowHelp(control, file, HelpNavigator.Topic, topic);
					hlpevent.Handled = true;
					return;
				}
				if (!string.IsNullOrEmpty(text))
				{
					System.Windows.Forms.Help.ShowPopup(control, text, hlpevent.MousePos);
					hlpevent.Handled = true;
					return;
				}
			}
		}
	}

	/// <summary>The host's shared components, reachable from anywhere.</summary>
	public sealed class GlobalComponent
	{
		private static readonly GlobalComponent s_instance = new GlobalComponent();

		private GlobalComponent()
		{
		}

		public static GlobalComponent Instance
		{
			get { return s_instance; }
		}

		/// <summary>The shared small image list.</summary>
		public ImageList ImageList
		{
			get { return GlobalImageListManager.ImageList; }
		}
	}

	/// <summary>The host's shared image list, and the component that assigns its images to controls by name.</summary>
	public class GlobalImageListManager : Component
	{
		private static ImageList s_imageList;
		private const int BlankImageCount = 1024;
		private readonly Dictionary<object, string[]> _images = new Dictionary<object, string[]>();
		private int _layoutSuspended;

		public GlobalImageListManager()
		{
		}

		public GlobalImageListManager(IContainer container)
		{
			if (container != null)
			{
				container.Add(this);
			}
		}

		/// <summary>The application-wide small image list (16x16) every Trl image index refers to.</summary>
		public static ImageList ImageList
		{
			get
			{
				if (s_imageList == null)
				{
					s_imageList = new ImageList();
					s_imageList.ColorDepth = ColorDepth.Depth32Bit;
					s_imageList.ImageSize = new Size(16, 16);
					// The host's art can't be had: every index the plug-in names shows a blank placeholder.
					for (int i = 0; i < BlankImageCount; i++) s_imageList.Images.Add(new Bitmap(16, 16));
				}
				return s_imageList;
			}
		}

		/// <summary>The names of the global images the component shows.</summary>
		public void SetGlobalImages(object component, string[] imageNames)
		{
			if (component == null) return;
			_images[component] = imageNames;
			if (_layoutSuspended == 0)
			{
				Apply(component, imageNames);
			}
		}

		public string[] GetGlobalImages(object component)
		{
			string[] names;
			return component != null && _images.TryGetValue(component, out names) ? names : null;
		}

		public void SetGlobalImageList(object component, StringCollection imageNames)
		{
			string[] names = null;
			if (imageNames != null)
			{
				names = new string[imageNames.Count];
				imageNames.CopyTo(names, 0);
			}
			SetGlobalImages(component, names);
		}

		public void SuspendLayout()
		{
			_layoutSuspended++;
		}

		public void ResumeLayout()
		{
			ResumeLayout(true);
		}

		/// <summary>Ends a suspension; the images are assigned when the last one ends (whether or not the caller lays out now).</summary>
		public void ResumeLayout(bool performLayout)
		{
			if (_layoutSuspended > 0 && --_layoutSuspended == 0)
			{
				foreach (KeyValuePair<object, string[]> pair in _images)
				{
					Apply(pair.Key, pair.Value);
				}
			}
		}

		private static void Apply(object component, string[] imageNames)
		{
			if (imageNames == null || imageNames.Length == 0) return;
			int index = ImageList.Images.IndexOfKey(imageNames[0]);
			if (index < 0) return;
			ButtonBase button = component as ButtonBase;
			if (button != null)
			{
				button.ImageList = ImageList;
				button.ImageIndex = index;
				return;
			}
			Label label = component as Label;
			if (label != null)
			{
				label.ImageList = ImageList;
				label.ImageIndex = index;
			}
		}
	}

	/// <summary>Images of the global image list the host shows its state with.</summary>
	public static class Icons
	{
		private const int ProgressStepCount = 8;
		private static readonly object s_lock = new object();
		private static int[] s_progressSteps;

		/// <summary>The image after the given one in the progress animation (a turning ring of dots); the first image when the index is not one of the animation's.</summary>
		public static int GetNextProgressStep(int imageIndex)
		{
			int[] steps = ProgressSteps();
			int position = Array.IndexOf(steps, imageIndex);
			return steps[(position + 1) % steps.Length];
		}

		private static int[] ProgressSteps()
		{
			lock (s_lock)
			{
				if (s_progressSteps != null) return s_progressSteps;
				ImageList list = GlobalImageListManager.ImageList;
				int[] steps = new int[ProgressStepCount];
				for (int step = 0; step < ProgressStepCount; step++)
				{
					string key = "ProgressStep" + step;
					int index = list.Images.IndexOfKey(key);
					if (index < 0)
					{
						list.Images.Add(key, DrawProgressStep(list.ImageSize, step));
						index = list.Images.Count - 1;
					}
					steps[step] = index;
				}
				s_progressSteps = steps;
				return steps;
			}
		}

		private static Bitmap DrawProgressStep(Size size, int step)
		{
			Bitmap bitmap = new Bitmap(size.Width, size.Height);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				float radius = Math.Min(size.Width, size.Height) / 2f - 2.5f;
				float dotSize = Math.Max(2f, radius / 2.5f);
				PointF centre = new PointF(size.Width / 2f, size.Height / 2f);
				for (int dotIndex = 0; dotIndex < ProgressStepCount; dotIndex++)
				{
					double angle = 2 * Math.PI * dotIndex / ProgressStepCount - Math.PI / 2;
					float x = centre.X + (float)(radius * Math.Cos(angle)) - dotSize / 2;
					float y = centre.Y + (float)(radius * Math.Sin(angle)) - dotSize / 2;
					// The dot of this step is dark, the one before it mid-grey, the rest light.
					int age = (step - dotIndex + ProgressStepCount) % ProgressStepCount;
					Color colour = age == 0 ? Color.FromArgb(64, 64, 64) : age == 1 ? Color.FromArgb(140, 140, 140) : Color.FromArgb(210, 210, 210);
					using (SolidBrush brush = new SolidBrush(colour))
					{
						g.FillEllipse(brush, x, y, dotSize, dotSize);
					}
				}
			}
			return bitmap;
		}
	}

	/// <summary>The host's tool-tip component: plain and rich tool tips on controls.</summary>
	public class ToadToolTipController : ToolTipController
	{
		private readonly DefaultToolTipControllerHolder _default;
		private int _autoPopDelay = 5000;

		public ToadToolTipController()
		{
			_default = new DefaultToolTipControllerHolder(this);
		}

		public ToadToolTipController(IContainer container)
			: base(container)
		{
			_default = new DefaultToolTipControllerHolder(this);
		}

		public ToolTipType ToolTipType { get; set; }

		public int AutoPopDelay
		{
			get { return _autoPopDelay; }
			set { _autoPopDelay = value; }
		}

		/// <summary>The settings the controller was set up with.</summary>
		public DefaultToolTipControllerHolder DefaultToolTipController
		{
			get { return _default; }
		}

		/// <summary>Sets the rich tool tip of a control; null clears it.</summary>
		public void SetSuperTip(Control control, object superTip)
		{
			if (control == null) return;
			SetToolTip(control, superTip == null ? null : superTip.ToString());
		}

		/// <summary>Holds the controller the designer configures (the default one and its set-up copy).</summary>
		public class DefaultToolTipControllerHolder
		{
			private readonly ToolTipController _controller;

			internal DefaultToolTipControllerHolder(ToolTipController controller)
			{
				_controller = controller;
			}

			public ToolTipController DefaultController
			{
				get { return _controller; }
			}

			public ToolTipController SetupTip
			{
				get { return _controller; }
			}
		}
	}
}
