/*
 * Moves a rectangle inside another rectangle by an Alignment and keeps its size. Two separate
 * switches pick the horizontal column (left, centre or right) and the vertical row (top, middle or
 * bottom), so each of the nine alignments is one column combined with one row. Rectangle is a
 * struct passed by value, so the caller's rectangle is untouched and the moved copy is returned.
 */
using System;
using GameLibrary;
using Microsoft.Xna.Framework;

namespace GameLibrary
{
    public static class RectangleExtensions
    {
        public static Rectangle AlignWithin(this Rectangle rect, Rectangle outerRect, Alignment alignment)
        {
            switch (alignment)
            {
                case Alignment.TopLeft:
                case Alignment.BottomLeft:
                case Alignment.Left:
                    rect.X = outerRect.X;
                    break;
                case Alignment.TopRight:
                case Alignment.Right:
                case Alignment.BottomRight:
                    rect.X = outerRect.Right - rect.Width;
                    break;
                case Alignment.Top:
                case Alignment.Bottom:
                case Alignment.Center:
                    // Centring uses integer division: a 5-wide rect in an outer rect at X=0,
                    // Width=20 gets X = 10 - 5/2 = 8.
                    rect.X = outerRect.Center.X - rect.Width / 2;
                    break;
                default:
                    // Only values outside the nine defined members reach this and throw.
                    throw new ArgumentOutOfRangeException("alignment");
            }

            switch (alignment)
            {
                case Alignment.TopLeft:
                case Alignment.Top:
                case Alignment.TopRight:
                    rect.Y = outerRect.Y;
                    break;
                case Alignment.Right:
                case Alignment.Left:
                case Alignment.Center:
                    rect.Y = outerRect.Center.Y - rect.Height / 2;
                    break;
                case Alignment.BottomRight:
                case Alignment.Bottom:
                case Alignment.BottomLeft:
                    rect.Y = outerRect.Bottom - rect.Height;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("alignment");
            }

            return rect;
        }
    }
}
