/*
 * Sets only a sprite's alpha. The color struct is copied, edited and assigned back because
 * renderer.color returns a copy.
 */
using UnityEngine;

namespace Quantum.Retimed.Util {
    public static class RendererExtensions {
        public static void SetAlpha(this SpriteRenderer renderer, float alpha) {
            Color color = renderer.color;
            color.a = alpha;
            renderer.color = color;
        }
    }
}
