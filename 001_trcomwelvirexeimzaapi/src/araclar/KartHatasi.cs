/*
 * Exception for card errors with internal constructors only; the CardusException-only one reuses
 * that exception's message and keeps it as InnerException.
 */
using System;
using SeltaTo.Exceptions;

namespace tr.com.welvirex.eimza.api.araclar
{
	public class KartHatasi : Exception
	{
		internal KartHatasi (string message) : base (message) { }

		internal KartHatasi (string message, CardusException exp) : base (message, exp) { }

		internal KartHatasi (CardusException exp) : this (exp.Message, exp) { }
	}
}
