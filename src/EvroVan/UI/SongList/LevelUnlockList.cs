/*
 * Vertical list whose Start only sets its spacers to 50 and 200.
 */
using Elvinex.UI.List;

namespace EvroVan.UI.SongList
{
    public class LevelUnlockList : FastVList
    {
        protected override void Start()
        {
            SetSpacer(50f, 200f);
        }
    }
}
