/*
 * List item renderer that shows the preview sprite of the ThemeResource held as its row data; the
 * row data must be a ThemeResource.
 */
using Elvinex.UI.List;
using EvroVan.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.Skin
{
    public class ThemeItemRenderer : ItemRendererBase
    {
        public Image preview;

        public override void UpdateView()
        {
            preview.sprite = (item.rowData as ThemeResource).PreviewImage;
        }
    }
}
