/*
 * Image that shows its sprite cut to a circle (head pictures). The cut is only a matter of
 * drawing, which the plain engine does not do, so it is the Image it extends and no more.
 */
using UnityEngine.UI;

namespace Elvinex.UI.Images
{
    public class CircleImage : Image
    {
    }
}
