// Stand-in for SciChart.Core.Utility.Mouse (SciChart is not served here): the mouse event data the
// chart modifiers receive.
using System.Windows;
using System.Windows.Input;

namespace SciChart.Core.Utility.Mouse
{
    /// <summary>The mouse buttons of an event.</summary>
    public enum MouseButtons
    {
        None,
        Left,
        Middle,
        Right,
    }

    /// <summary>A mouse event as a chart modifier receives it.</summary>
    public class ModifierMouseArgs
    {
        public ModifierMouseArgs()
        {
        }

        public ModifierMouseArgs(Point mousePoint, MouseButtons mouseButtons, ModifierKeys modifier, int wheelDelta, bool isMaster)
        {
            MousePoint = mousePoint;
            MouseButtons = mouseButtons;
            Modifier = modifier;
            Delta = wheelDelta;
            IsMaster = isMaster;
        }

        public Point MousePoint { get; set; }

        public MouseButtons MouseButtons { get; set; }

        public ModifierKeys Modifier { get; set; }

        /// <summary>The wheel turn (positive away from the user).</summary>
        public int Delta { get; set; }

        public bool IsMaster { get; set; }

        /// <summary>Set by a modifier that has dealt with the event.</summary>
        public bool Handled { get; set; }
    }
}
