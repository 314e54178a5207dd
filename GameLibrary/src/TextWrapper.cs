/*
 * Greedy word wrapping: the constructor splits the text at line breaks, then fills each output
 * line word by word for as long as the measured width of the line plus the next word stays within
 * maxWidth, and otherwise starts a new line. The result is fixed at construction; GetWrapped only
 * joins the stored lines with \n.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary
{
    public class TextWrapper
    {
        private readonly List<string> m_wrappedLines;

        public TextWrapper(string original, SpriteFont font, int maxWidth)
        {
            string[] lines = original.Split(new[] { '\n', '\r' });

            m_wrappedLines = new List<string>();

            foreach (var line in lines)
            {
                string realLine = line;
                string testLine = string.Empty;
                while (!string.IsNullOrEmpty(realLine))
                {
                    string newWord = PopFirstWord(ref realLine);
                    if (newWord != null)
                    {
                        if (font.Width(testLine) + font.Width(newWord) <= maxWidth)
                        {
                            testLine += newWord;
                        }
                        else
                        {
                            // Trim drops the trailing space that the words carry with them.
                            m_wrappedLines.Add(testLine.Trim());
                            testLine = newWord;
                        }
                    }
                }
                // A line holding no words adds nothing, so blank lines disappear, including the
                // empty piece between \r and \n.
                if (!string.IsNullOrEmpty(testLine))
                {
                    m_wrappedLines.Add(testLine.Trim());
                }
            }
        }

        private static string PopFirstWord(ref string line)
        {
            line = line.Trim();
            // A word runs up to and including the first space or punctuation mark, so "the cat"
            // gives "the " and then "cat"; the kept delimiter counts in the width measurement.
            var index = line.IndexOfAny(new[] { ' ', '.', ',', ';' });
            if (index == -1)
            {
                var lastWord = line;
                line = string.Empty;
                return lastWord;
            }
            var word = line.Substring(0, index + 1);
            line = line.Substring(index + 1);
            return word;
        }

        public string GetWrapped()
        {
            return string.Join("\n", m_wrappedLines);
        }
    }
}
