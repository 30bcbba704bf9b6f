namespace Util
{
  using System;

  /// <summary>
  ///  Represents a failed assertion in the client.
  /// </summary>

  public class CsAssertionException : Exception
  {

	public CsAssertionException() : base("")
	{
	}

	public CsAssertionException(string message) : base(message)
	{
	}

	public string GetMessage()
	{
	  return Message;
	}
  }
}
