/*
 * Wraps the palettizer shader and controls how many levels each color channel may take.
 * BitsPerChannel stores the bit count and writes 2 to that power into the shader's DiscreteValues
 * parameter. The constructor's default of 2 bits gives 4 levels.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary.Layers
{
    public class PalettizerEffect : SimpleEffect
    {
        // variables
        private int m_bitsPerChannel;

        /// <param name="content">Global effect factory</param>
        public PalettizerEffect(ContentManager content)
            : base(content.Load<Effect>("FX/palettizer"))
        {
            BitsPerChannel = 2;
        }

        public int BitsPerChannel
        {
            get { return m_bitsPerChannel; }
            set
            {
                m_bitsPerChannel = value;
                // Example: 3 bits gives 8 discrete values per channel.
                DiscreteValues = (int)Math.Pow(2, value);
            }
        }

        private int DiscreteValues
        {
            get { return Effect.Parameters["DiscreteValues"].GetValueInt32(); }
            set { Effect.Parameters["DiscreteValues"].SetValue(value); }
        }
    }
}
