using System;
using System.Linq;

namespace SOLNOTEC.Devices
{
    /// <summary>
    /// Create a point on a given grid
    /// Coordinates are from the top left corner
    /// </summary>
	public class protectCameraPoint
	{
        /// <summary>
        /// Measured from the top left corner, with x growing right and y growing down.
        /// </summary>
        private Int32 _x;
        private Int32 _y;

        /// <summary>
        /// protectCameraPoint
        /// </summary>
        public protectCameraPoint(Int32 x, Int32 y) 
        {
            // Values are not range checked; negative or larger than scale are accepted.
            this.x = x;
            this.y = y;
        }
        /// <summary>
        /// x
        /// </summary>
        public Int32 x
        {
            get
            {
                return this._x;
            }
            set
            {
                this._x = value;
            }
        }
        /// <summary>
        /// y
        /// </summary>
        public Int32 y
        {
            get
            {
                return this._y;
            }
            set
            {
                this._y = value;
            }
        }
    }
}
