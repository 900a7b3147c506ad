using System;
using Aladdin.HASP;

namespace ValnoRo
{
	class Program
	{
		/// <summary>
		/// Challenges each feature id given on the command line on the protection key.
		/// </summary>
		static void Main(string[] args)
		{
			foreach (string arg in args)
			{
				int featureId = int.Parse(arg);
				bool answered = Challenges.ChallengeFeature(new Hasp(new HaspFeature(featureId)));
				Console.WriteLine($"Feature {featureId}: " + (answered ? "the key answered the challenge" : "the key did not answer the challenge"));
			}
		}
	}
}
