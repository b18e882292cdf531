/*
 * Defines an input-field abstraction: content and line types, plus an interface exposing text,
 * caret and selection positions, focus and read-only flags, and methods to activate, deactivate
 * and rebuild the field, so calling code can work with any implementation.
 */
using UnityEngine;

namespace WebGLSupport
{
    public enum ContentType
    {
        Standard,
        Autocorrected,
        IntegerNumber,
        DecimalNumber,
        Alphanumeric,
        Name,
        EmailAddress,
        Password,
        Pin,
        Custom,
    }

    public enum LineType
    {
        SingleLine,
        MultiLineSubmit,
        MultiLineNewline,
    }

    public interface IInputField
    {
        ContentType contentType { get; }
        LineType lineType { get; }
        int fontSize { get; }
        string text { get; set; }
        string placeholder { get; }
        int characterLimit { get; }
        int caretPosition { get; }
        bool isFocused { get; }
        /// <summary>
        /// Besides text, the selection focus and anchor are the only members that can be written;
        /// caretPosition is read-only.
        /// </summary>
        int selectionFocusPosition { get; set; }
        int selectionAnchorPosition { get; set; }
        bool ReadOnly { get; }
        bool OnFocusSelectAll { get; }

        RectTransform RectTransform();
        void ActivateInputField();
        void DeactivateInputField();
        void Rebuild();
    }
}
