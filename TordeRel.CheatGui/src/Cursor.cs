/*
 * Vertical layout cursor for immediate-mode GUI. Each Allocate hands out a rectangle at the
 * current y and moves y down by its height, and Indent narrows the column. Being a struct, it is
 * copied on assignment, so a method that lays out content must return it for the caller to see the
 * advance.
 */
using UnityEngine;

namespace TordeRel.CheatGui {
    public struct Cursor {
        public float x;
        public float y;
        public float width;

        /// <summary>
        /// Example: x 10, width 200, Indent(20) gives x 30, width 180.
        /// </summary>
        public void Indent(float offset) {
            x += offset;
            width -= offset;
        }

        public Rect Allocate(GUIStyle style, string text) {
            GUIContent content = GUIContent.none;
            if (!string.IsNullOrEmpty(text))
                content = new GUIContent(text);
            return this.Allocate(style.CalcHeight(content, this.width));
        }

        public Rect Allocate(GUIStyle style, GUIContent content = null) {
            if (content == null)
                content = GUIContent.none;
            return this.Allocate(style.CalcHeight(content, this.width));
        }

        public Rect Allocate(float height) {
            Rect result = new Rect(this.x, this.y, this.width, height);
            this.y += height;
            return result;
        }

        /// <summary>
        /// Height is bottom minus the current y, and y does not move; the height goes negative if
        /// bottom lies above y.
        /// </summary>
        public Rect Background(float bottom) {
            return new Rect(this.x, this.y, this.width, bottom - this.y);
        }
    }
}
