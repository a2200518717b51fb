/*
 * Value-type grid cell whose equality and hash use both coordinates, so it works as a dictionary
 * key.
 */
using System;

namespace Structures {
    //ячейка сетки домашней локации (ключ словарей, поэтому сравнивается по значению)
    [Serializable]
    public struct Position {
        public int I;
        public int J;

        public Position (int i, int j) {
            I = i;
            J = j;
        }

        public override bool Equals (object obj) {
            if (!(obj is Position))
                return false;
            Position other = (Position)obj;
            return I == other.I && J == other.J;
        }

        public override int GetHashCode () {
            return (I * 397) ^ J;
        }
    }
}
