/*
 * Unity property attribute carrying a text-area flag and a line count for a field.
 */
using UnityEngine;

namespace Carbon.Localization.Core {
    public sealed class LocalizeFieldAttribute : PropertyAttribute {
        public bool UseTextArea;
        public int TextAreaLines;
    }
}
