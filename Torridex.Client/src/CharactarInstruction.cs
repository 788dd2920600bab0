/*
 * A value type with sequential memory layout that records one character behavior, an active flag,
 * a direction, a position and two execution time spans.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;

namespace Torridex.Client
{
	[StructLayout(LayoutKind.Sequential)]
	struct CharactarInstruction
	{
		public bool Actived;
		public CharactarBehavior Behavior;
		public Vector3 Direction;
		public Vector3 Position;
		public TimeSpan ExecuteTime;
		public TimeSpan TotalExecuteTime;
	}
}
