/*
 * Plain holder for a named size with either a color or a background image URI; the constructor
 * used decides which one is set, so the URI stays null after the color constructor and the color
 * is left unset by the URI constructor. No property raises change notifications.
 */
using System;
using System.Windows.Media;

namespace SOLLATRA.Data
{
    internal class CategoryItem
    {
        private Int64 _size;
        public Int64 Size
        {
            get { return _size; }
            set { _size = value; }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private Colors _color;
        public Colors Color
        {
            get { return _color; }
            set { _color = value; }
        }

        private Uri _backGround;
        public Uri BackGround
        {
            get { return _backGround; }
            set { _backGround = value; }
        }

        public CategoryItem(string name, Int64 size, Colors color)
        {
            Name = name;
            Size = size;
            Color = color;
        }

        public CategoryItem(string name, Int64 size, Uri backgournd)
        {
            Name = name;
            Size = size;
            BackGround = backgournd;
        }
    }
}
