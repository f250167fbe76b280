/*
 * Value-type record describing a bitmap: four ints, two shorts and a pointer, each exposed through
 * a plain get/set property with no validation, so any value can be stored in any field.
 */
using System; 

namespace Viewer
{
    public struct BITMAP
    {
        /// <summary>
        /// Field order and types set the struct's default sequential memory layout, so reordering
        /// or retyping fields changes that layout for any code that marshals this struct.
        /// </summary>
        private int m_type;
        public int Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        private int m_width;
        public int Width
        {
            get { return m_width; }
            set { m_width = value; }
        }

        private int m_height;
        public int Height
        {
            get { return m_height; }
            set { m_height = value; }
        }

        private int m_widthBytes;
        public int WidthBytes
        {
            get { return m_widthBytes; }
            set { m_widthBytes = value; }
        }

        private short m_planes;
        public short Planes
        {
            get { return m_planes; }
            set { m_planes = value; }
        }

        private short m_bitsPixel;
        public short BitsPixel
        {
            get { return m_bitsPixel; }
            set { m_bitsPixel = value; }
        }

        /// <summary>
        /// Bits only holds an address; the struct itself never allocates or frees the memory it
        /// points to.
        /// </summary>
        private IntPtr m_bits;
        public IntPtr Bits
        {
            get { return m_bits; }
            set { m_bits = value; }
        }
    }; 
}
