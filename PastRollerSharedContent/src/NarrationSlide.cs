/*
 * Plain data for one narration slide: a background color, a single image with movement settings,
 * and positioned text lines.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PastRollerSharedContent
{
    public class NarrationSlide
    {
        public Color backgroundColor;
        public NarrationImage image;
        /// <summary>
        /// Left null unless assigned, since no initializer creates the list.
        /// </summary>
        public List<NarrationText> texts;
    }

    public class NarrationImage
    {
        public string src;
        public int height;
        public int movementTime;
        /// <summary>
        /// Both positions are zero when not set.
        /// </summary>
        public Vector2 startPosition = Vector2.Zero;
        public Vector2 endPosition = Vector2.Zero;
    }

    public class NarrationText
    {
        public string text;
        public int top;
    }
}
