/*
 * Checks a protection key feature by challenge and response. ChallengeFeature asks
 * ChooseAChallengeDefinition for a definition chosen by the feature's id. It rebuilds that
 * definition's input bytes from its seed, has the key encrypt or decrypt them, hashes the result
 * with SHA1 and compares the digest byte by byte with the definition's stored hash. Selection
 * draws from one shared static Random, so successive calls move along a single sequence. Input
 * generation uses a fresh Random seeded per call, so a given definition always produces the same
 * input. Any key error, unknown direction or hash mismatch gives false.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using Aladdin.HASP;
using System.IO;

namespace ValnoRo
{
	/// <summary>
	/// Every member is static and the type is internal to its assembly, so callers use it through
	/// the type name without creating an instance.
	/// </summary>
	class Challenges
	{
		#region Private data

		/// <summary>
		/// Shared by every call to ChooseAChallengeDefinition, and each call that reaches a table
		/// draws one value from it. The chosen rows therefore follow one sequence across calls
		/// rather than restarting each time. It is created without a seed, so that sequence is not
		/// fixed from one run to the next.
		/// </summary>
		private static Random randomPicker = new Random();
		/// <summary>
		/// Assigned once, from Module1.np(), when the class's static fields are initialized. If
		/// that call throws, the runtime raises a TypeInitializationException, and every later use
		/// of Challenges fails the same way. The field needs the unsafe modifier because its type
		/// is a raw pointer.
		/// </summary>
		private unsafe static Challenges_UnManaged* mObjCreator = Module1.np();

		#endregion

		#region Internal methods

		#region ChallengeFeature
		/// <summary>
		/// Challenges a feature by using a challenge selected at random from those defined for it.
		/// </summary>
		/// <param name="featureToChallenge">Feature to be challenged.</param>
		/// <returns>True if the key responds as expected, false otherwise</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool ChallengeFeature(Hasp featureToChallenge)
		{
			// Selection comes first because the definition supplies every parameter used below:
			// seed, buffer length, direction and expected hash. ChooseAChallengeDefinition returns
			// a newly built definition on every path, including unknown ids. A null
			// featureToChallenge throws here, before the key is contacted.
			ChallengeDefinition definition = ChooseAChallengeDefinition(featureToChallenge.Feature.FeatureId);
			// A Random built from a fixed seed repeats the same byte stream each time. The same
			// definition therefore always yields the same challenge input. Drawing these bytes
			// from randomPicker instead would make the input vary, and the stored hash could no
			// longer match.
			Random generator = new Random(definition.Seed);
			// Sized from the definition. Across the tables below this ranges from 20 to 127 bytes;
			// for example, the first row for feature id 4 gives a 55-byte buffer.
			byte[] buff = new byte[definition.Length];
			// Stays null unless a key call reports success. Every path that leaves it null returns
			// before the comparison below reads it.
			byte[] resultBuff = null;
			// Fills the whole buffer from the seeded generator. For a given seed and length the
			// contents are identical on every call, and the stored hash relies on that.
			generator.NextBytes(buff);
			// A SHA1 digest is always 20 bytes, so a stored hash can only pass the length check
			// further down if it is also 20 bytes.
			HashAlgorithm hasher = HashAlgorithm.Create("SHA1");
			// Only the Encrypt and Decrypt directions reach hashing. Any other Direction value
			// falls to the default arm and fails without touching the key.
			switch (definition.Direction)
			{
				case ChallengeDirection.Encrypt:
					// The key call works on buff itself, and success is judged only by the
					// returned status. The hash below is then taken over buff, so it covers
					// whatever the key left in the buffer after transforming it.
					if (HaspStatus.StatusOk == featureToChallenge.Encrypt(buff))
					{
						// Reduces the transformed buffer, whatever its length, to a 20-byte
						// digest, so one fixed-size value per definition is enough to judge the
						// key's output.
						resultBuff = hasher.ComputeHash(buff);
					}
					else
					{
						// Any status other than StatusOk ends the challenge as a failure, with no
						// retry and no hashing.
						return false;
					}
					break;
				case ChallengeDirection.Decrypt:
					// Same flow as the Encrypt arm except for the key call. A definition's stored
					// hash can therefore match only when the key performs the direction that
					// definition names.
					if (HaspStatus.StatusOk == featureToChallenge.Decrypt(buff))
					{
						resultBuff = hasher.ComputeHash(buff);
					}
					else
					{
						return false;
					}
					break;
				default:
					// Reached only when Direction holds a value other than Encrypt or Decrypt.
					// resultBuff is still null at this point, which is why the method returns
					// here.
					return false;
			}
			// The expected digest for this definition. Both its length and every one of its bytes
			// must equal the freshly computed digest for the challenge to pass.
			byte[] hashBytes = definition.Hash;
			int bHashLen = resultBuff.Length;
			// Checked before the loop so that one bound can index both arrays. A stored hash of
			// any other length, such as 16 bytes, returns false without comparing a single byte.
			if (bHashLen != hashBytes.Length)
			{
				return false;
			}
			// Stops at the first byte that differs. For example, if the digests agree in bytes 0
			// to 4 and differ at byte 5, the loop returns false at idx 5. Only a full 20-byte
			// match gets through to return true.
			for (int idx = 0; idx < bHashLen; idx++)
			{
				if (resultBuff[idx] != hashBytes[idx])
				{
					return false;
				}
			}
			// Reached only when the key call succeeded and every digest byte matched the stored
			// hash.
			return true;
		}
		#endregion

		#region ChooseAChallengeDefinition
		/// <summary>
		/// Picks a challenge definition at random from the set held for the given feature.
		/// </summary>
		/// <param name="forFeature">The feature to get a challenge for.</param>
		/// <returns>The chosen challenge definition.</returns>
		private static ChallengeDefinition ChooseAChallengeDefinition(int forFeature)
		{
			// Subtracting 4 maps the feature id onto the case labels: id 4 gives case 0, id 9
			// gives case 5, id 12 gives case 8 and id 67 gives case 63. Ids without a table, such
			// as 10, 11, 16 or anything below 4, fall to the outer default. Each table draws
			// exactly one number from the shared randomPicker, so a call for a listed id advances
			// that generator by one step.
			switch (forFeature - 4)
			{
				// Feature id 4. The ten rows split five Encrypt and five Decrypt, with buffers
				// from 37 to 118 bytes; for example, a draw of 2 picks a Decrypt challenge over 86
				// bytes.
				case 0:
					// Next(0, 10) excludes its upper bound and returns 0 through 9. Cases 0 to 9
					// therefore cover every value it can return, each with roughly equal chance,
					// and the default arm lies outside that range. Every table below follows the
					// same pattern.
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 125576137, 55, "Gny+IQIhVnaBAG/9PoP5HMaNkizoxDwSpdrFHCUJdNI=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1623982909, 37, "IRNPROfnL2LBcbcrZRQgw2GNpgFVnWQ6ZcUgMW/D6qI=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1082167723, 86, "uokMS5VsLS4URUE4BzWQMx1hrPjNbjnSjIQw9AnhC3Y=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1339640269, 118, "ctWGXPAVFaKR6L/2q8fxYcBMC1QvXjiELJtqoEkrEZo=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 273952757, 82, "vHQ48dOwWikHOS3A50x7YVUHfpyII31Mf91SIQRaT3o=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 2105694056, 82, "JC1x2OQVZiZYV1k8M90Iq2YbBWx6ppsIcwicO4P30LQ=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1057638551, 83, "3IYdcbfys/JCqumPMARW6tY8JZ1QYl22aXnAk6pY91g=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 779683298, 81, "wA+otn5aTCE6yXt083Vl3U6A1KTyPuyFfk2wAo9OFmc=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1916706862, 65, "ucMzJnXu3MI/d/lIo+bKDaP1ly7Q1KJN+Tr2Ln10b5s=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 272404201, 49, "4gZDQj88fXRBepYPObixJ0IJ67PcHCyatRDrYvfdE1w=");
						// The same fallback row closes every table with identical arguments. It
						// differs from the outer default at the end of the method in seed, length
						// and hash.
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 5 (5 minus 4 gives case 1). Six Encrypt and four Decrypt rows,
				// buffers from 20 to 124 bytes; a draw of 5 gives an Encrypt challenge over 20
				// bytes, the shortest used anywhere.
				case 1:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1247475956, 87, "8nDq+vXHPGtRdbakmv7Orw70xU1L6EY4HJs1YNGnwK8=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 2082348112, 86, "vKdQx4XwkoppkdkrzrcBNPikhe26olSEzPj+GHQ5fnc=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 2044362154, 32, "CFq9YtwcHa81bDlaPTKQjQk2v03K6/Lpeejote3CYBM=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 2131527221, 90, "tDByCbBe6fCo/usc9X7zAlOuyvrttclm7MK8nfvsasE=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1750242664, 30, "Sv2IXttbEN9oDtlUsEz2vmTQXgS1b0gktHKAxttZf5E=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1299358821, 20, "nh+R7vQZxOjgKlyxdp+lJJmhO12L90Nadj3AGAnuOzA=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1115771763, 124, "PA5b+7SiZNLWTxtYpzgJsAdqMybAGdgPWuO7SKj2q4g=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1306539844, 99, "ezjfAnQ/K2jXxg3RXJ3YQrf/7WRPVYat7/q+/wU956w=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 2127172529, 26, "STR9qL5etlmZqxVY1HkDDNhCd5jpwb7bTjMjbXq/f7E=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1603002162, 79, "QxzvoTs8jbEPSNpp/q8TwoobuJ92SoFvyirEVfXyQXQ=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 6. Seven Encrypt and three Decrypt rows, buffers from 26 to 119
				// bytes; a draw of 0 gives a Decrypt challenge over 119 bytes.
				case 2:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 221892128, 119, "a1LeO9CTNpYs7shllj6VAcJhFLJU1IGSLcdYBx4KNOw=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 393229668, 26, "ilXwBP1peGdVWYGTFdgdQ2ggnCvAW+q9hcC2To7vUi0=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 859072938, 87, "vAu8k2qwmR0EvQQjptQ0BHmn7QroLaICvruw5S/EkRA=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 775930526, 61, "87DXolIKOsoDmY4GLYBRfpJhfGfNCPc3yK6EpRoyuSM=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1079048924, 86, "4/CoCguh9zXW1/uyAl/FAJeiCXpPJyIY3si2ILcb+zY=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 493023586, 65, "NJZ4WCeNbAigbVUCYr85UIvBN8LY3VRR3vASarCXmdE=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1173904975, 58, "bxQ84YEfDTYKcYLjG7zd9zhEENeDe3ZF23xKqG4YOjk=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1833396390, 117, "R0tEIaCjxWucTPHmmklOCrYgueBWoSROFo+p/1GUaTI=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 190154549, 95, "XOjgi6ozdR46bS1Swnj64n8NC/95tzML1nISvY0A9XA=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 786116476, 109, "uiykBUKon2HAeuDfYcMy+vAMczTdnodYaxruNahmaFs=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 7. Seven Encrypt and three Decrypt rows, buffers from 28 to 110
				// bytes; a draw of 4 gives a Decrypt challenge over 34 bytes.
				case 3:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1343791947, 43, "WyzWHoRSmMCMUdS0qRxKmMLVqXPr3+uJbkWfi826dLg=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 851594871, 75, "5em6vLec/qOkj1v59De2wAyv0q2WuEyuKR2RI55VEWE=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1821267369, 33, "oGPxp/ET4M6HWJ19qVs4oa9laky1GqKy6opj8QCO8DY=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1567817478, 33, "1RBGz+TL4kDRkMLbcVYtwUAcJ9SfWtsySNWc6NtV5yI=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 407855184, 34, "LlaM3Oo/Xzw8z+cJycNtDKlF/KFBGx0nUA4yPBwSUKA=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1834171998, 110, "nrhCCYWscLw73wQLQfLwg32Z3n0z922NGsBTWy1NV/0=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1232038187, 100, "eFgNPSfrimjcRzWAiGXs6G2XBLsym87i404tYbDe4vw=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 212769289, 28, "RBR9Q89gv/av2i68HnAwvOOguIE4jstbnEyWOCfksGw=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 400620216, 57, "cU2TQv1CNBYlrC3IKdNyPI678+xBXrKakKmx8rl9IZs=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 2116714437, 30, "p6z7+yvc4Nb0K/CxhfasPTn2zr637+PrxQ534C7aJBc=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 8. Four Encrypt and six Decrypt rows, buffers from 34 to 126 bytes; a
				// draw of 8 gives a Decrypt challenge over 126 bytes.
				case 4:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 318208119, 74, "PMI8AiLdRWffKJFyzz9GkL5WGUB3ucQPS43123UYZws=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1309960074, 124, "EQcX+j6kEqfXJ8JX8aGGxZJqohmjBtiZhECWwvMDV5s=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 635978153, 87, "db+VPbUvGWZMxMDipwrmmD2pTjAOtVdLt/iCHn/t0rs=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 212220783, 112, "cwUEjSDHKlSuLSkGmVWW9D3vqbxfxcr+oBDNjycgUpc=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1884145091, 90, "3mfnS3ez0ny8Ep31quIReiPJVZBta+1nhEWk+QDOwBI=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1027836763, 48, "Vvbf/BxNXNGJSd6HKHeILq3hET0p9N90O9/ggMd+540=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1290171399, 34, "YPNPwi2lGoI8OFY0SCF/yBEnKhkC8UBRWyCAZIJFY0w=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 739625835, 46, "pB5X/jGGOa1mYIrKnIXaWZ5HxRQGSpVAKx4ScMjXZrQ=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 611085883, 126, "9iQgdS9nmpAhsa4ddIgodBxmJVnkXr+b/xKbDVWQh30=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1299828751, 60, "HNFFFX9N3AfYBqub5kkiv0CGswVLwDWSBSsy7vA2MC8=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 9. Four Encrypt and six Decrypt rows, buffers from 33 to 106 bytes; a
				// draw of 0 gives a Decrypt challenge over 106 bytes.
				case 5:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1440107938, 106, "7igoERDGzcKD3Qpn6LCiOTU4dVATCg47TU/chO9VDB0=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1768325277, 65, "aBUfJfyXzaYvmBBrWUrfNZfJdFjlkOcv5GLGHtnrFEs=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1598172584, 33, "PN3aizjiSK46TZTS1T4ZLb8LdB/vUp5JB3y45/yJ+l4=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1004107735, 84, "x+r90G5v+b3f1afAsEmTxoE+54ZP16whRt/4gkV+22Y=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1212951351, 39, "Xmc7qF1J7vLtDZTJt7sHRuXUeGMxCBkvV7gD4w4pba4=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 221501528, 93, "C8c1anhfP5+rpZWagBjnYTotxjJNGQQ+CuVNMHmmj4M=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1348304611, 76, "jy02pauxMOtVSLLpePzewk/ksjpF86MxlwIC4V+syhU=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1266482381, 64, "nliibqKlUlDBxZeCYWshzfd9EPosS9S1hXQNBeChISI=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 821551550, 88, "mZBBzMQGAsx6+1LlP963Cvz2rGgOwWB1eyeCSYsdLZw=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 482943065, 90, "AJXbDVvjiEid9nw8TVdfYrn92MXJcyrkxYZSUoESyjc=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 12 (12 minus 4 gives case 8). Ids 10 and 11 have no table and go to
				// the outer default. Seven Encrypt and three Decrypt rows, buffers from 72 to 121
				// bytes; a draw of 5 gives an Encrypt challenge over 121 bytes.
				case 8:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 510840101, 93, "HSN5mNGGdM0K+VoMbzY6ztMWyFcys4Hlle6e081RXzc=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 995937239, 103, "oK9OrhnCwrsW9K7dm1CDq94hS4126LXAGNDFb2+zkIg=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 189788583, 88, "x4Ye9P3xZ215zCMni+X76PUnYgJ2/gi3Hp1nqQLOHbw=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1232284944, 107, "fA9qjwu4DZv8cjx81d/b2Ry3VUF8ma18Hug1ufO8tWY=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1346853778, 99, "3KVSPxxPxRz29rIgcnbemkL/dlhXjpESp1QJ3FuzPJk=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 2097463117, 121, "f5oq8Q0ayeGh+wfhEN1QbrkfY7PCprvx/5u9P8DPHQg=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1522704247, 93, "J45XBZAC1tRQTKLOZXNQ8YIUf8GKqHvFHXXHa/wDMTs=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 699568372, 119, "8Okmx6FaqbG96o4T9vMNaCTSKx3YbC29h6lpjT9iGoc=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1452948551, 80, "zXpS8mRVZvQs0/uFoUy3018pkQ77xn8N5ExrXpLULlE=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 179769654, 72, "Z+vI3Fj+2rt/3qbazZenMSnIuqFwwIrMbhrjrPhyoDE=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 13. Six Encrypt and four Decrypt rows, buffers from 27 to 125 bytes;
				// a draw of 6 gives a Decrypt challenge over 27 bytes.
				case 9:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1632739920, 125, "TbBIRsMxHfTCo43uzMld/ZMcikUxRKjzRJLKv9FkBvE=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1454302442, 44, "RfHXxMdAE1oXtUsUHWtFNHkRL0R+O2k1GE8xm9WRfBQ=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1151983014, 34, "MCz1GavIJGw5Iq1H2ytJsbOEAcuHCteFun1tagf3/Uc=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 2024171896, 78, "JSyr8y2qXlTmhFJ0T/qSwOq2ReYaYlL8I2f9benlrQ8=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 675660038, 47, "4epRCso0E0cjFejlvd9ybgq5B4vAXCjbOhL2rTz9fOg=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1291127882, 59, "LBcAUpkAbIQcoYF4s0PRnghv3Slp+xfmY41fKHJn3Ao=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1580837459, 27, "GS+KZYFsMtt2vFLPckaEOUpEWcT8GJVgQj2VGT56g/8=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1226424918, 29, "FEy4smvmAPlkzYHjaNR+2UVdqE1yHeUh+pMr4Q/fywo=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1663414218, 42, "mc2Kmli+pKTIqpDOpC7td5mbvoOfIj0AyalqA8Sj4sU=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1510367615, 101, "AI2xT9ycE9h5yM81WbWFImdR1exTf0LPyyukBlV+PgU=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 14. Draws 0 to 3 all give Encrypt and draws 4 to 9 all give Decrypt,
				// with buffers from 23 to 111 bytes; a draw of 9 gives a Decrypt challenge over 23
				// bytes.
				case 10:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 607156092, 48, "B/nCppWMkeT7wsUWO5dvGMPdm83CmiFh1pyRLo7DpD8=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1912667645, 92, "GhSucpGlfL+6WnEruPhcmkkfvmFvXTB/iAGmx2ECClk=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 2114177445, 88, "sinzvGsIusydBwAe4eLGfJOCEGx37P7sjaVg61jEBec=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 668575201, 50, "2kckCu4n/3BZm32ajMcOn9ujfMfeC0FwTdYGscI5jFI=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 4466298, 104, "+rJxkWumfLwBdxypWBHmm9es41dmlwnJ1iBMNvCgn8k=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 484792647, 104, "Oeb4YFfZinvw63kCxZx7zve5e7PeTv/oIc2aIQO1BDA=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1638970671, 69, "5XeyvHgpJ+el9kqmgjENMb8MGdkjlyK7/ZTxQOEns7w=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1753281464, 47, "ljgh6Al6m4IYF4olKFUYWNsFbESDQbKPnbtO59C1Y50=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1873879885, 111, "lUZNPlSCL8x0JGQgTu+uKZ+BIalO8F+Bm0eK6rb+3Y0=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 693481929, 23, "9g3L3C66pjyLDdA5h82HY/cifjiCSqI26cT02iqGLOQ=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 15. Draws 0 to 7 give Encrypt and only 8 and 9 give Decrypt, with
				// buffers from 21 to 111 bytes; a draw of 3 gives an Encrypt challenge over 21
				// bytes.
				case 11:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1729055911, 80, "06hmHEXIS1re0O5Dsrd+ig8SPHYDnrH+JvSERvlU1Mo=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 223549201, 33, "OHKR68tjt+uCTIPdxSBd9He+yA1RHEvrDxxFYB5IAJY=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 928888229, 34, "hGNiL1Hb+LVPYNcGk7WB5T5jirdO4t/pVPO0hB8NZ1E=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1460462153, 21, "ovNB7Ckiyl8rSyfBn5HkWMZMHzq74oTh9vx1KbuS2D8=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1480756205, 52, "Hkb2g3s63NDNJO02m0pj8ojMU1ES8ndx0R3TFC1vIVE=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1825941059, 41, "3arve6A3tQjw9ffDDX2UrerPes29vumYo2lU5gOyOSc=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1697103883, 111, "Vljrz2BTN0uiM/btR0VYx3cOnnyJhxCRMbL2SIda0bY=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 132654363, 66, "DJgSwR5R/CNe699jOdf9hSTjpwz5c/4ruENDfKGvLl0=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 2084345552, 73, "590hfKcJFOGMmwiwoo7E13C9aZRp5ph+nQB1J7wn31s=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 2024079890, 53, "as5SZFSnvk1JAfrloo9I59Sc6rHszh1UNP1Z8IGRcfc=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 22 (22 minus 4 gives case 18). Six Encrypt and four Decrypt rows,
				// buffers from 35 to 127 bytes; a draw of 8 gives a Decrypt challenge over 127
				// bytes, the largest buffer in any table.
				case 18:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 992420056, 86, "p0sTwo+diJeYPnJTx3tuX1sXcJS6mcN7BIsTehmOM9c=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1284621975, 51, "gG/sMSYU11QB9bzGrh3R//AVPA95Fm+wwp2kHce9ZQU=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1221798305, 89, "fiCZHUHRTpUSz6rMlsR1sOuFXWO9tdxps7K71UiE+Y8=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 561219876, 38, "e5KPXvFXUnKp2AkPmA6QRs0VFqzz4hu50PjeEa3sQnM=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1077367319, 121, "hE69Ehk2QGeyX04WYeH3sMzVVMBX8eS/9Wx1kLzmMJA=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 476561708, 35, "wJiEuo62ZrAG2/ajW8Q5cTdK8Er49fVXf4YFFVyHJIw=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 2104036367, 79, "ipTCDw7QzCMXV51hwUF9bmAX0407PQ/RQUMv8DihVbQ=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1673166538, 85, "ZNT4s8nYzHcw7Oc18C7njJaUuXVgsK6MW1wXP3mgDWE=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1410121574, 127, "AZZZ2rqg/50sxmuh2L488wZqcBrb7LtpIhw3PJqX1w8=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 600847382, 46, "W/ROBqDUeEUKDIrDMpzald8Uipp9G1Zx6elAZPlBTYI=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 23. Six Encrypt and four Decrypt rows, buffers from 23 to 125 bytes;
				// a draw of 4 gives an Encrypt challenge over 125 bytes.
				case 19:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 942924789, 89, "SMD9cDNuTKJgrXPRr8/RVQMhjNs=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1949967047, 60, "UNwyq6W2ZE/ZAOWULFCYX89ha4c=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -2050622157, 51, "gIwHn4Kzknc8nuAVhtAbbnhPS5c=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1047533495, 77, "dvESE5GPek61vWXpotMLBfTuGIs=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 224377062, 125, "agpIvjLTdVPJX3SE+fOOMC0jZf4=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -592000483, 75, "Wi5yBPHCCNzPuzpe7NtlTAYGwcI=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1765616030, 55, "nvcdNzE9TAOndWyi7qAnA8IbY4Q=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -289550614, 29, "agi6tLVkQPVSdOy3l0yBtJOG900=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -21334460, 23, "FBTX7OHlVZMd0BHFMiQl+wAKPpo=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1085780138, 95, "PKkJJFUuRGLlAMfwLMvQF5JjRbQ=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 26. Five Encrypt and five Decrypt rows, buffers from 24 to 125 bytes;
				// a draw of 8 gives an Encrypt challenge over 24 bytes.
				case 22:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1020984675, 121, "4yqRV+GiIv4GXhOL4ERYidfQhnc=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 549381223, 45, "eiLem8HrwncYwrmwUUE25Sb5Vc0=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1443129140, 125, "R3Tu8m3YF/YD6HN6lGIWLxNUhfs=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -865747610, 45, "G3D7AiQmotJkrh1mOohVYUz1OqU=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 214825343, 64, "ATliH4FqTbRxqbufLbU2sOXJNk8=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -694108613, 54, "nsaYbhhCPD7zdKnvFuSHhhECHsk=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 540831695, 112, "oYQlCXt/jZrBWfOoIZ9lY98LkBw=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 110332124, 122, "fxr1xQas9K1Kc8MUXnjOTuA8ees=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 347699156, 24, "DRcu8MfwM9OxShd6WS7xtRe6IRI=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1536262110, 94, "PES+dEVpvGFlK4owsgcxtQ53zd4=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 35. Seven Encrypt and three Decrypt rows, buffers from 29 to 122
				// bytes; a draw of 0 gives an Encrypt challenge over 122 bytes.
				case 31:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -804181243, 122, "8SybEC//OFg1OufP0/HC/Rw//2c=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1439654110, 99, "Qh7+lCKQAenbtwr4L3o7CjmPeps=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1090347179, 44, "WFyYcEmM6JyVCeis+qYt/PUBHu8=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1069814616, 110, "jSnGD1DwZXrFg/FjPKO3eOz9x1k=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 434784252, 44, "OPWxXQlAAwzPn7qr9Mvw0aHpn1E=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -585737146, 87, "EyQA+JYuFPcavRJJgYodkIfOAB0=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 963172275, 39, "5dOz/HZOqkpK1zBfHdCdCtsaTM0=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 270300714, 103, "0anRi/POSWE0qNB2JMFBhPLFZHQ=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -1598517266, 29, "fr6U/0lisoJ3Ov9xi9uGNgieUhQ=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 211185101, 55, "7nt2eBtot1mXF6zKFgQHHNRE3d8=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 36. Four Encrypt and six Decrypt rows, buffers from 37 to 121 bytes;
				// a draw of 5 gives a Decrypt challenge over 37 bytes.
				case 32:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1009094058, 113, "p1iXaIkFfRa5s1o+Iw5DaVqXR4k=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1906558952, 61, "nLO5MUFs+kiO5LmSmzaIATJyHCs=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 768749295, 85, "UiQRObwiuUfL7NhMtgNZy2qwIb4=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -19459697, 74, "PnwYBX/3Toy1d0Jxeyx1AV6OMxQ=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -7834293, 72, "s5tQzht3p9YHsc6SEnCQXzLF3WE=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1900233746, 37, "0nz6wyHxCKdLwGfnOGWTwPW+nTc=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1823670446, 121, "UWyEUas0qNRWX9+Ih4+Xh5P9e4E=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1197123977, 71, "FVn9reIfYDLi0VYcXoHxPU9jtrE=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 167899747, 100, "BGgxo3tTRnXgL675yeudqD+/CbY=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -559455595, 107, "ymWAsHe4eF6pZ9mJ6n8i1BCdU8Y=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 38. Id 37 has no table and uses the outer default. Four Encrypt and
				// six Decrypt rows, buffers from 21 to 98 bytes; a draw of 2 gives a Decrypt
				// challenge over 21 bytes.
				case 34:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 110175250, 90, "Sj+qEe8b6OStfadcbNa/2epBGWw=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -47868904, 33, "rjmvkQkPwVDmwCUMeUkZGCoz3DM=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -1060938441, 21, "0ql0UhuXTGE8jVnHr5uUREniLeE=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1041738731, 74, "IQ+qm4xgmn1UYRkyvdcnCapYfc0=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1864049241, 98, "bwnEDHnWNlcvOPKIeigc3F2gRgA=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -1210348156, 85, "WlGrStUDh6oi412AOpAuwpyOVxI=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -462172236, 63, "ugjkySDeW6T78F7o+cMrfcn7RpY=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -1721422459, 61, "3XahLZ1CxYGmlSpQe02wWuF8WYo=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1109714475, 53, "6phOw1QlekhC5sSK14t4QipqgNs=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 730593984, 57, "SDgoy7j0e4CYUIxiraPUxcSiadc=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 41. Ids 39 and 40 fall to the outer default. Five Encrypt and five
				// Decrypt rows, buffers from 22 to 117 bytes; a draw of 4 gives an Encrypt
				// challenge over 22 bytes.
				case 37:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 948250915, 46, "Y5d10tohlvoB2JJ732Qr40XWqTk=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 369231984, 60, "W2iBDbtJXAFZCTsIRx/uFeKi6gs=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1182413829, 39, "bmDTfRJjORzNOgFB6v7hsqnRMHg=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1558118397, 88, "eEc1PgwiG3XwUaVzYHEeSNCcIjk=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -20393423, 22, "pfIxOQ6cshXa0klxPk1zTuzmOdA=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1375131376, 112, "l689w/AKj7umiLyu1lew9omWpVM=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 43876417, 78, "h1R5pTi62FQYVU5TSVy3QSYmNU0=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 998677246, 117, "QbZIbWet+8lVOImmkegSVDgFfaQ=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 2042921906, 113, "CK4Y1y+Hdim9KwgONmW4NRtxfnk=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 514186351, 111, "heWRDeFxlfplmrOwVm7a91EevmQ=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 42. Five Encrypt and five Decrypt rows, buffers from 29 to 119 bytes;
				// a draw of 6 gives a Decrypt challenge over 119 bytes.
				case 38:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1947943909, 64, "WWi85UuRq5ljx+EHtWLgiJNQAqs=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -90525036, 34, "bBNb/cdBRBlprqMAHwoujA7FGig=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -1348259446, 103, "0KGiUmU+aXYVOnA67F2IgVEyD6k=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1045959955, 29, "Muc/GwXrMoHWh0ZCN2sfMsyWP+o=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 376919854, 118, "8QMzDIOiVl81gEVMgSMd+ppisZU=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1526176432, 64, "Jxcb88ydhaNygP9mVm+iaPlnjZk=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -432231707, 119, "pI2dAMiBpUnuZyT/7v9Bir7KUK4=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1744829104, 93, "Cbnwmtwzmd762oD3EeMzoKl9Al4=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1576093977, 63, "diJp52eyN4LFTpOXMnaZMUK7ULU=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -299260203, 93, "mOzCHH94GSEezKmMUwFe5/Soocc=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 43. Four Encrypt and six Decrypt rows, buffers from 21 to 117 bytes;
				// a draw of 8 gives a Decrypt challenge over 21 bytes.
				case 39:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -2116271469, 69, "pC/EIQoa7MYclRauQK0ExVtyXp0=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1317556711, 53, "f/M0Sr+CzBkyUhM6JdLu70/R09I=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1743405009, 40, "vBJo05MCxfTYjk4WM0G+Nudr8AU=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -737780230, 117, "n8CMhhDCaVdFviQRusdMqQ2aKLU=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 985511643, 110, "Ypj3IB8nFoBf4St1pMTtNUpgTvQ=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -885912279, 105, "X0VBcli8b1yeZxHpVHkJdWVaf+c=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -2003943408, 110, "sABN7nPh3DbGY5j/BU7tqTi0kYM=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -1465450173, 70, "EiwM3rW7dGVdfzFHj0liQiIlhVY=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1339014619, 21, "G6qvo8DoV7/QhfaqYLmfUCZ1jD0=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -1262413933, 58, "rwibo9NWwt8J1CRGnveavTg9NZs=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 44. Five Encrypt and five Decrypt rows, buffers from 26 to 125 bytes;
				// a draw of 7 gives a Decrypt challenge over 125 bytes.
				case 40:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -1632974597, 80, "gy5onCdIPiLMvrR4b9oMMS5H9Ro=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -207525048, 71, "cnD7kFDJqvZpuBlFfN8V6bzUD6w=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1750014530, 59, "HnJDvnP1I/bWpQzI/1P9JmLTu68=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 641522374, 85, "RrOrViZSE7qw/7SRpNsTDKMQlVs=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1128018649, 58, "b5qsovbdkn0drOCIENVs/IoxboA=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -332073440, 109, "2eXMhKCbxlC9QinVJLNkOIRX+CE=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -1871011648, 65, "jhAKNZFtOgNhY5Pfrqo2+ob/TKc=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -195028613, 125, "HyOnYQVDkrj6D6yQKpj0Z8IF0s0=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -761025636, 77, "lkJR/g5IsNW9LWFnAlQa9lr0pMA=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 308571189, 26, "IHK6YvncqVls49DsAJ9bca2tabc=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 45. Six Encrypt and four Decrypt rows, buffers from 32 to 118 bytes;
				// a draw of 7 gives an Encrypt challenge over 118 bytes.
				case 41:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -1595191528, 32, "/BYNT3A1MOGvuDEWiqGr4rNa7ys=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1177462460, 108, "MJmcgG/KCkQtCo8RTHLjgOYfmU8=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1826172088, 61, "YJTmWbRkYX/hAlGRsscjf9vu1ig=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 49628273, 76, "XnZ9ilkOYL73svUBH/pKw/TncXc=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1706161543, 62, "L07GfpMXjsaDKe7oj6R1KTgSoQw=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 619763233, 93, "3/fRvdKDV5WTcyvxQwTXW9OCV9k=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -7569063, 116, "loZwntA4xSnZXaATIQ/M/4PbqhA=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1393252674, 118, "IalDukdA4TYpce/Dq0RANRjvWpA=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -3617339, 93, "pLpgJxEYMl9qH0f/3NWZBwlWg7s=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -202902304, 78, "ZQW9dB0GwwEyQiUN0Bh36yj6Z6M=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 46. Six Encrypt and four Decrypt rows, buffers from 20 to 100 bytes;
				// a draw of 1 gives a Decrypt challenge over 20 bytes.
				case 42:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1197202871, 32, "YsNU6smmZXibFLHQI1IP0e85SuY=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 199871862, 20, "M+dBiVVwrTzcJM7MQVMTRV/UM1I=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -727884945, 26, "H5sSE4YxGuHCmsONQAm3avmGDJg=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1294355673, 100, "4kP/fYtLV0Wxa/8f736QzfYj9qI=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -1171302324, 86, "1WXkRqstkt6Nsk4d3QK31o0uj8U=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1560285313, 38, "3tCatt3VIubfiF0MO2fuzTLPvxo=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 343902626, 35, "IeXfHwLvGRglyk2cr5rzjI2tGb0=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 469239337, 44, "9EhWjBYXkj7uyZiPgJ5lxQIuXHk=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1626047875, 70, "IUhh+vWtvG0CH4QABxKTgxLNCx8=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1660160541, 86, "hdvQHNG07fAtOeFQSrr8mgomsFg=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 47. Seven Encrypt and three Decrypt rows, buffers from 24 to 110
				// bytes; a draw of 6 gives an Encrypt challenge over 24 bytes.
				case 43:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 720396166, 110, "Ud4FDvJDlTgpbTfD4/so1B+RMVU=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 992426355, 55, "qxUvRsMs45uYA1QJk+2uBKo1tZ4=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -733536471, 73, "dpxT91Qrl3cIlnoJp168Ybv6Fwg=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -554471310, 45, "1LeeDcjB80OCfglwDBWdyQhxuBM=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 508112630, 88, "qPR6lCHNOfnoWeLFNLyuwbbYIeo=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1417842740, 59, "kzwRsee7gtmJAdUATQVmxTQSKyI=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1674630338, 24, "W6hcIQqPGg+SI9a3V/eFihUrK0E=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -1818821688, 66, "wIEnNKoBa8+Dn5IogWxsDq4/ghI=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -2058742438, 64, "oEZWDUNUDo5xh8ugNTf/S/STkrQ=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1204391932, 43, "jnSoq/aECVZnvihUH8gWpe0magk=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 48. Four Encrypt and six Decrypt rows, buffers from 40 to 124 bytes;
				// a draw of 7 gives a Decrypt challenge over 124 bytes.
				case 44:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1981532509, 72, "9umGQ5nIS2cXJJA46zmQ894PFCI=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1932365964, 43, "gQGMqC2qwlScZY4PM1KaqszbSs4=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1982091175, 89, "CEYfwZGGnXJrSe472e3u/hpsJ4c=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1899992445, 117, "UMvTmmQYriCRUBkA/pt5ucj0k6A=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -1215151663, 40, "HPyAS73Ab3irwTfKN41RaJwukc0=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 2053161247, 113, "cFDETjjTYLkeTnQCuTMtgvB6Vks=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -1466740213, 102, "ZQvNc6w/PLrleMtR+Nf1n0tfIuE=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1099378773, 124, "+uxe+lx60ShxNJV/bZYkji0Yn2Q=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -1532945634, 56, "T1iVWi76/hep/ubO+lBsGywwCS4=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -1373219258, 102, "X0NSVyNyhm24hj5gMtDMLFgCg74=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 49. Six Encrypt and four Decrypt rows, buffers from 20 to 126 bytes;
				// a draw of 6 gives a Decrypt challenge over 20 bytes.
				case 45:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1218944111, 77, "pFcApifpVi5L5+Etz1wEY+3nOOsiV4hY/g4VL5kEjYs=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 775580574, 71, "qSz+PSeGxW3ZIKTCynJTMpmZJ81nSNx4sKVTZuaKQpM=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1431244178, 40, "plKsaxiNuKpTric8AYJGtupDcOU+ClQeLJTlPdgE6Nc=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 467331110, 26, "VXAC7PaeXt9DBvTpe/UTCa1seYGIRrCvuVt5bjE+otM=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 135005515, 126, "DJ8AYW9eeuR81yXJ5zWd7olm2PCmp+LQ6QJ1I9QK8GM=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 180346833, 73, "lobpFWtnsPC5IfOq+wLNlgDf5hz66EYtjKd/RZcIfcI=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1526149444, 20, "EnSm0rWmQ7qffety15Yv+LvbLRAbDiVqURT4zpk4bBE=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 865907751, 38, "RUsjjpCxtxXXG2mfXhWFTEFo29nC1Ld8A/XxuLB+f9Q=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 650243642, 58, "TBLWCRTnDSeYtz98zp3QCo7FDgvE3HDa/HrbrR3+FKg=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 19770330, 95, "TKh9f+PHPXXp1RCbAbm8PGOPCpNNs+TNl2KzOEpS7vw=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 50. Only draws 2 and 7 give Encrypt, and the other eight give
				// Decrypt, with buffers from 20 to 125 bytes; a draw of 9 gives a Decrypt
				// challenge over 125 bytes.
				case 46:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 193360283, 109, "XqoUv9ndJ6Q3rUGY072B+HRdSJaGoU32dNeIkfY5NBw=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1233945777, 120, "cuXYIYFu3bycDXb7VANnUi7jv2nkYgaDgeVn4suxchg=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 245954962, 95, "X0zQJ2s/DLEtjaNFUkMHWrt8EeaRBnv8gO5r9TU/QsA=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1259218062, 106, "kmOTEQwZ4LPS0/ANXQHoeREcelLl9rh5HeDG1coW+zA=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1611295422, 74, "DlnlYWmDw/kHn2dXSQMtiEFLCP35y9PMyNKml3ECKHQ=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1521495245, 118, "4BX0nG06uDxDngNTBlFhrlBJz/fP081BOotkWyC4E4I=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1584282656, 62, "mZi5wA5bdjTv9aSK9V82ttl9kQR04HuYGRVrvvGpfWY=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1392764297, 57, "75AsMkbDIQ08B1Q3b6xK69vguFet4LOYNCIxTJS7MmU=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 860709309, 20, "MpGxFvKunA+04y0Y6hU4llr1MOc6v1FQaTvJJfTA4rU=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1350368291, 125, "jkHUyUYXLMx4XLhesgHBBXMQxGfmulhtnpHcNRb1S8Q=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 51. Three Encrypt and seven Decrypt rows, buffers from 23 to 104
				// bytes; a draw of 4 gives a Decrypt challenge over 23 bytes.
				case 47:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1315260102, 33, "lJRPV+rdlyQt25ceWe3ln19mwGTsetYqg2ixvyOf880=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1692310980, 61, "hm67z1SPY5I+ppGmtx157WLX8PYE9MyxvOP5udlEvOw=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1208149393, 41, "Ztk1UapAgGZ3AybUvhcwNJ7aRi7t1jFIFt4FOOyaZ74=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 2051105014, 78, "4f3g+FE+j4qhQ/3Ys05Y1bIndY2dUOJhi6YoQRT3g0g=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 940101682, 23, "tTTFqZDOqYzCxUdTdxBFXYSW/IZhznqjWQ4j/b0A4nw=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 715160010, 56, "QvbkVVTsYHtWDsEJnUkjxuuA4OnIieObRThR/o48i4s=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1642415868, 104, "mKz3M3GDWaIz3MpUGHIUxS1GHHy44awnjhv09GKZSAI=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1919620843, 75, "bJTdubEsf3fdtjsGWRHjMCR+1M/ronVmSPRPIFhvbvY=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1071174976, 89, "I0qjhycKfQx9ntPXFlTvla3FofgfL661fFBxTLkCEmY=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 533482605, 47, "2zQuUUUGesJfw1yk0uMLl51M3z6jI/1A3KQuDGldcpU=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 52. Only draws 2 and 8 give Decrypt, and the other eight give
				// Encrypt, with buffers from 38 to 109 bytes; a draw of 8 gives a Decrypt
				// challenge over 51 bytes.
				case 48:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 289676274, 65, "K9BONmZ5tuKt7axLtSJpxVUZ2YMXrJn4wVnWxHmPb+w=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 3192536, 109, "0jSlN7dOFK5mmiRbteMaLhA14gTkS4mqeP9B4gmSS5g=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 22860177, 95, "lkT1NhXHqRSNRdX4YZ9H/SUYSO8BINVIp30GvGVq1J8=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 695508319, 49, "mkbNOL6ucly5WSlVxG0n+H0zVvUBNHGr7yUBK+rA4AE=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 268907942, 79, "S/TUSTyuGlcrjY+wZzhEkXDGvR/BuB6goP6O/bdV7i0=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 2056308422, 101, "Twl7N3Du3kGN2Cc6GbkV6SLVceGA2yZr1INalVvEWw4=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1700549080, 38, "Aban+Q5Q6L2yM90ZI8O80oLXzdQIxoGs2HaJkroDYJk=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 298993742, 93, "jmDfVDNaOgPkA1QlMR3D7AB5ivuan/gnMtVy0V124i0=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1281640643, 51, "SkANGXFU6TfHjsTf25SSyXe9F6sqv7Zqn/vQCg0ZMmI=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1864080566, 77, "6RM9HvMgXMN0WO6LIPz9Ud3x9gI2DvsGtzEYm0lo3AE=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 53. Six Encrypt and four Decrypt rows, buffers from 21 to 120 bytes;
				// a draw of 3 gives a Decrypt challenge over 21 bytes.
				case 49:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1411576093, 96, "45Dm0F4SAKfqGv2eA22OF5zPP31F3dp0FFXq+PRNcHs=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 461557739, 50, "/lg5Cj//4d7rEK2U0YjmYHvUTEa4tKcyK/vgfsnIWCc=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 985054608, 41, "zjBlK84pO11agD7Sox5LRqOPUxhGIPHK1h21Bn1VzeE=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1487395271, 21, "5A1hiuKnZJAs5QR7A0hofc1goI8KYI2vf7ThaFBbD18=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1745197849, 27, "Rxla6P8fHPyhJctbAtINM8xgB4YHlaHSFvZM5MYmTKU=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1249973187, 39, "cqT9xmMWf0du1e0uvF5Pe4f6Bq4BHuAqiVseTalFrh0=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1758682292, 80, "yjGeX/zhXxWFPYbBnxl8CewPU2f+rNrIClbvz/6tLFE=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 825850288, 111, "qlThKltnS2tnDPcy8ycfh76OQc5XwJrskKLHx2WG8rs=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1492106310, 120, "8DjyJuBxkw8PdUIkTukP4lmkx7HmMou/p/zuq7znV2k=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1047194880, 107, "DJaAFqYI658UeMDXhWddBjzAGfRr7aoDDjjxaHv8o3Q=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 54. Four Encrypt and six Decrypt rows, buffers from 23 to 113 bytes;
				// a draw of 8 gives an Encrypt challenge over 113 bytes.
				case 50:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 314381324, 23, "5cjdpbTK742Ol7HVc82PXTlr9+8=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -539208389, 106, "e9gJwgZtZRWKkFwSwKAT1q+4ILQ=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 56299577, 78, "1dB73Ooh/GcoUOVOMMJ2PJh0UUc=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -1545603061, 80, "9KHTAM2nWqrcYtoTnGaIe4g7ES8=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -19069939, 74, "/SNgcf0cbPRCzSp9srq97lP2aIs=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1601856977, 66, "rkhwA+SaFpvhOd4h1hSli72YvnQ=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -930977510, 23, "DbR0v2uKb5j3QOAVwWYiY0bJ/hs=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 784855547, 74, "HcLCeEbQ01wFnUKw1i0rMGLiUI4=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 272180807, 113, "Q/KQzEhre2kTBk7nTaCdsjtOHXk=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -981434839, 72, "qsTxLt9s7P5nTtpJdrU/r07GpbE=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 55. Three Encrypt and seven Decrypt rows, buffers from 33 to 127
				// bytes; draws of 0 and 5 both give a Decrypt challenge over 127 bytes, though
				// with different seeds.
				case 51:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, -309965886, 127, "lioBD1ekA95zu/75l9pVoS8QemA=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 481555236, 40, "znSSodcj9FAsfo5rqCxDeYOhf18=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 2027864411, 52, "318EAgEBsE3Ty8pP7SXhkXMsiO0=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -929558215, 118, "D8WufB+LVlaaGT6bYCEEXBVOBl4=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1662414022, 48, "R3hfyhlLBDx4+9kVztz2TPBQX/4=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1161500985, 127, "WvjYTNNIxHxD8ORdz7zsyTCyhZo=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1446060256, 47, "2+LDgXx3s08kInXqjzfuZoz9xNI=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1520055495, 72, "k21Pd1f4f/av8VMhHMqIsXoFU/I=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 824304348, 33, "yOPWaTT0ecQhSvnrZbsy2OLJcIk=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, -54599293, 41, "RTH4w1IQJZwXzMJh/a+mYGhnf3Y=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Feature id 67 (67 minus 4 gives case 63). Ids 56 to 66 all fall to the outer
				// default. Seven Encrypt and three Decrypt rows, buffers from 34 to 119 bytes; a
				// draw of 6 gives an Encrypt challenge over 119 bytes.
				case 63:
					switch (randomPicker.Next(0, 10))
					{
						case 0:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 624830204, 97, "5GqGcbm0sZOTeWTWFySc/rSrGrY=");
						case 1:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1550652446, 54, "k+whlzRmEGpRdg7omxPyd8cCXVI=");
						case 2:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 643741252, 54, "gxiqhykl8QSxoMvMSPqr9ZbhBBg=");
						case 3:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 999445062, 92, "12CULYuZUfDbIxZXc1QMNemcEeY=");
						case 4:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 136202657, 69, "5Kmzl6zXpU/Kx4DOWO+bes6LG8k=");
						case 5:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 2109729012, 70, "9dhlZVWjHHxZAs8289uH5cvMvYo=");
						case 6:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 91181950, 119, "sbqMlcHk07M71tWmc6oyG7OhuFo=");
						case 7:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 1963162601, 108, "CyqColBLqwdZo4z/gRGoqIE86Rk=");
						case 8:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 407677487, 45, "vIlDa39moytgirRUQGvwhzlTEOM=");
						case 9:
							return new ChallengeDefinition(ChallengeDirection.Decrypt, 1644477051, 34, "ebIenYfey7gp38beFA8MbkeaLxM=");
						default:
							return new ChallengeDefinition(ChallengeDirection.Encrypt, 777, 68, "PJ6BjkweKWupIIqip1dvO/Bz5UPCsZCJU8tGB+TYn74=");
					}
				// Every id without a table gets this one fixed Encrypt definition with a 60-byte
				// buffer. No value is drawn, so randomPicker does not advance. For example, id 10
				// maps to case 6, which has no label, and lands here on every call.
				default:
					return new ChallengeDefinition(ChallengeDirection.Encrypt, 0, 60, "0EZE+w9yP6unNJzG6O3sw57rD8nijc8dNNmtOdWMoNk=");
			}
		}
		#endregion

		#endregion
	}
}
