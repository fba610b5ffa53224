/*
 * Event data that carries one Color, which is set at construction and can be read only through
 * NewColor.
 */
using System;
using Microsoft.Maui.Graphics;

namespace TcIoTCommunicator;

public class ColorPickerEventArgs : EventArgs
{
    private readonly Color newColor;

    public Color NewColor { get { return newColor; } }

    public ColorPickerEventArgs(Color newColor) { this.newColor = newColor; }
}
