using System;

namespace ValnoRo
{
	/// <summary>
	/// Whether the key runs its encrypt or its decrypt operation on the challenge data.
	/// </summary>
	enum ChallengeDirection
	{
		Encrypt,
		Decrypt
	}

	/// <summary>
	/// One stored challenge: the seed and length of the data, the direction, and the expected
	/// digest of the key's output.
	/// </summary>
	class ChallengeDefinition
	{
		internal ChallengeDefinition(ChallengeDirection direction, int seed, int length, string hash)
		{
			Direction = direction;
			Seed = seed;
			Length = length;
			// The digest is stored as Base64 text.
			Hash = Convert.FromBase64String(hash);
		}

		internal ChallengeDirection Direction { get; }
		internal int Seed { get; }
		internal int Length { get; }
		internal byte[] Hash { get; }
	}
}
