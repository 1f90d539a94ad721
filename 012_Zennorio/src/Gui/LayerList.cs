using System;
using System.Drawing;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.Notification;
using Zennorio.Content;

namespace Zennorio.Gui
{
	/// <summary>
	/// List box of the layers of a tree. It follows the bound layer list and each layer's name;
	/// with AutoSelect a list that gains its first layers, or loses the selected one, selects a
	/// layer by itself.
	/// </summary>
	internal class LayerList : ListBox
	{
		private IObservableReadOnlyList<LayerContent> items;
		private LayerContent selectedLayer;
		private int reloading;

		public LayerList()
		{
			this.IntegralHeight = false;
			this.DrawMode = DrawMode.OwnerDrawFixed;
			this.NameFont = this.Font;
		}

		public bool AutoSelect { get; set; }

		public Font NameFont
		{
			get { return this.nameFont; }
			set
			{
				this.nameFont = value ?? this.Font;
				this.ItemHeight = this.nameFont.Height + 4;
				// Mono's ListBox scrolls past its last item when a selected item does not fit (a list
				// laid out with no height yet) and then throws while painting: it keeps room for one item.
				this.MinimumSize = new Size(0, this.ItemHeight + (this.Height - this.ClientSize.Height));
				this.Invalidate();
			}
		}
		private Font nameFont;

		/// <summary>
		/// The layers shown. Hides ListBox.Items, whose entries are only the display names.
		/// </summary>
		public new IObservableReadOnlyList<LayerContent> Items
		{
			get { return this.items; }
			set
			{
				if (ReferenceEquals(this.items, value))
					return;
				if (this.items != null)
				{
					this.items.CollectionChanged -= this.OnItemsChanged;
					for (int i = 0; i < this.items.Count; i++)
						this.items[i].LayerName.Changed -= this.OnLayerNameChanged;
				}
				this.items = value;
				if (this.items != null)
				{
					this.items.CollectionChanged += this.OnItemsChanged;
					for (int i = 0; i < this.items.Count; i++)
						this.items[i].LayerName.Changed += this.OnLayerNameChanged;
				}
				this.Reload();
			}
		}

		public LayerContent SelectedLayer
		{
			get
			{
				int index = this.SelectedIndex;
				if (this.items == null || index < 0 || index >= this.items.Count)
					return null;
				return this.items[index];
			}
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			// Reload reports only a change of the selected layer, not the steps of its rebuild.
			if (this.reloading != 0)
				return;
			// Kept for Reload: when the layers were re-sorted, the old index holds another layer.
			this.selectedLayer = this.SelectedLayer;
			base.OnSelectedIndexChanged(e);
		}

		private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// The layer set may have changed in any way, so the name handlers are attached anew.
			for (int i = 0; i < this.items.Count; i++)
			{
				this.items[i].LayerName.Changed -= this.OnLayerNameChanged;
				this.items[i].LayerName.Changed += this.OnLayerNameChanged;
			}
			this.Reload();
		}

		private void OnLayerNameChanged(object sender, EventArgs e)
		{
			if (this.items == null)
				return;
			for (int i = 0; i < this.items.Count && i < base.Items.Count; i++)
				base.Items[i] = LayerText(this.items[i]);
		}

		private void Reload()
		{
			LayerContent selected = this.selectedLayer;
			this.reloading++;
			this.BeginUpdate();
			try
			{
				base.Items.Clear();
				if (this.items != null)
				{
					for (int i = 0; i < this.items.Count; i++)
						base.Items.Add(LayerText(this.items[i]));
				}
			}
			finally
			{
				this.EndUpdate();
			}

			// The selection follows the selected layer to its new index.
			int index = -1;
			if (selected != null && this.items != null)
			{
				for (int i = 0; i < this.items.Count; i++)
				{
					if (ReferenceEquals(this.items[i], selected))
						index = i;
				}
			}
			if (index == -1 && this.AutoSelect && base.Items.Count > 0)
				index = 0;
			this.SelectedIndex = index;
			this.reloading--;
			if (!ReferenceEquals(this.SelectedLayer, selected))
				this.OnSelectedIndexChanged(EventArgs.Empty);
		}

		private static string LayerText(LayerContent layer)
		{
			return layer.LayerName.IsValid ? layer.LayerName.Value : string.Empty;
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index >= 0 && e.Index < base.Items.Count)
			{
				TextRenderer.DrawText(e.Graphics, (string)base.Items[e.Index], this.nameFont, e.Bounds, e.ForeColor,
					TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
			}
			e.DrawFocusRectangle();
			base.OnDrawItem(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				this.Items = null;
			base.Dispose(disposing);
		}
	}
}
