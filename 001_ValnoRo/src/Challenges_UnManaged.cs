using System.Runtime.InteropServices;

namespace ValnoRo
{
	/// <summary>
	/// The unmanaged side of Challenges; it holds no data.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	struct Challenges_UnManaged
	{
	}

	static class Module1
	{
		/// <summary>
		/// Allocates a new unmanaged Challenges_UnManaged.
		/// </summary>
		internal static unsafe Challenges_UnManaged* np()
		{
			return (Challenges_UnManaged*)Marshal.AllocHGlobal(sizeof(Challenges_UnManaged));
		}
	}
}
