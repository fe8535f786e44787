/*
 * Converts an RSR ear side to the cloud Earside: Left and Right map directly, Both becomes Mono,
 * and any other value throws IndexOutOfRangeException.
 */
using System;
using Gandalf.ROS.Common;
using CyveZo.App.Cloud;

namespace Gandalf
{
    public static class RSREarSideExtensions
    {
        public static Earside ToCloudEarSide(this RsrEarside side)
        {
            switch (side)
            {
                case RsrEarside.Left:
                    return Earside.Left;
                case RsrEarside.Both:
                    return Earside.Mono;
                case RsrEarside.Right:
                    return Earside.Right;
                default:
                    throw new IndexOutOfRangeException();
            }
        }
    }
}
