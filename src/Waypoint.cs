/*
 * Pairs a position with a rotation in one value type, set through the constructor or public
 * fields.
 */
using IrrlichtLime;
using IrrlichtLime.Core;

namespace CapstoneProjectCSharp
{
    struct Waypoint
    {

        // Public Values
        public Vector3Df Position;
        public Vector3Df Rotation;

        public Waypoint(Vector3Df position, Vector3Df rotation){

            this.Position = position;
            this.Rotation = rotation;

        }

    }
}
