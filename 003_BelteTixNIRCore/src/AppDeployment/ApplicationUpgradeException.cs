/*
 * Defines a sealed, serializable exception type that carries an optional message and wrapped
 * cause.
 */
using System;

namespace BelteTix.NIR.Core.AppDeployment
{
	[Serializable]
	public sealed class ApplicationUpgradeException : Exception
	{
		public ApplicationUpgradeException()
		{
		}

		public ApplicationUpgradeException(String message) : base(message)
		{
		}


		/// <summary>
		/// Keeps the causing exception available through InnerException.
		/// </summary>
		public ApplicationUpgradeException(String message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
