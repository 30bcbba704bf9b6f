namespace Rennetor.Util
{
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// Represents an error that occurred either on the client or the server.
/// </summary>

[System.Serializable]
public class CsException : System.Exception
{

    public string MessageResource { get; private set; }

    /// <summary>
    /// Messages.
    /// </summary>

    public List<String> Messages { get; private set; }

    public string MessageUrl { get; set; }

    public string MessageUrlText { get; set; }
      /// <summary>
      /// Parameter pairs.
      /// </summary>

      public List<List<System.Tuple<string, string>>> ParameterPairs { get; private set; }

      public bool ExitOnClose { get; set; }

      /// <summary>
      /// Default constructor.
      /// </summary>

      protected CsException()
      {

	    Messages = new List<string>();
	    ParameterPairs = new List<List<System.Tuple<string, string>>>();
      }

      protected CsException(List<string> messages, List<List<Tuple<string, string>>> parameterPairs)
      {
          Messages = messages;
          ParameterPairs = parameterPairs;
      }

      protected CsException(string message, string messageResource)
          : base(message)
      {
          MessageResource = messageResource;

          Messages = new List<string>();
          ParameterPairs = new List<List<System.Tuple<string, string>>>();
      }

      /// <summary>
      /// Constructor from string argument. </summary>
      /// <param name="message"> message </param>

      public CsException(string message) : base(FlLocale.getString(message))
      {
	    Messages = new List<string>();
	    ParameterPairs = new List<List<System.Tuple<string, string>>>();
	    PrependMessage(message);
      }

      /// <summary>
      /// Constructor from string and exception arguments. </summary>
      /// <param name="message">   message </param>
      /// <param name="exc">       exception </param>

      public CsException(string message, Exception exc) : base(FlLocale.getString(message), exc)
	{
	Messages = new List<string>();
	ParameterPairs = new List<List<System.Tuple<string, string>>>();
	PrependMessage(message);
    }

      public CsException(CsException ex) : base(ex.MessageResource)
      {
          Messages = ex.Messages;
          ParameterPairs = ex.ParameterPairs;
      }

      /// <summary>
      /// Prepends a message. </summary>
      /// <param name="errorMessage"> message </param>

      public void PrependMessage(string errorMessage)
      {
	    PrependMessage(errorMessage, null);
      }

      /// <summary>
      /// Appends a message. </summary>
      /// <param name="errorMessage"> message </param>

      public void AppendMessage(string errorMessage)
      {
	    AppendMessage(errorMessage, null);
      }

      /// <summary>
      /// Prepends a message. </summary>
      /// <param name="errorMessage">   message </param>
      /// <param name="parameterPairs"> parameter string pairs </param>

      public void PrependMessage(string errorMessage, string[][] parameterPairs)
      {
	    Messages.Insert(0, FlLocale.getString(errorMessage));
	    ParameterPairs.Insert(0, makeTuples(parameterPairs));
      }

      /// <summary>
      /// Appends a message. </summary>
      /// <param name="errorMessage">   message </param>
      /// <param name="parameterPairs"> parameter string pairs </param>

      public virtual void AppendMessage(string errorMessage, string[][] parameterPairs)
      {
	    Messages.Add(FlLocale.getString(errorMessage));
	    ParameterPairs.Add(makeTuples(parameterPairs));
      }

      private List<Tuple<string, string>> makeTuples(string[][] parameterPairs)
      {
          List<Tuple<string, string>> parameterPairsList = new List<Tuple<string, string>>();

          if (parameterPairs != null)
          {
              foreach (string[] item in parameterPairs)
              {
                  parameterPairsList.Add(new Tuple<string, string>(FlLocale.getString(item[0]), item[1]));
              }
          }

          return parameterPairsList;
      }

    /// <summary>
    /// Adds a parameter pair to a specified message. </summary>
    /// <param name="messageIndex"> message index </param>
    /// <param name="param">        parameter name </param>
    /// <param name="value">        parameter value </param>

    public void AddParameterPair(int messageIndex, string param, string value)
    {
      ParameterPairs[messageIndex].Add(new System.Tuple<string, string>(FlLocale.getString(param), value));
    }

      /// <summary>
      /// Adds a parameter pair to the last appended message. </summary>
      /// <param name="param"> parameter name </param>
      /// <param name="value"> parameter value </param>

      public CsException AddParameterPair(string param, string value)
      {
	    if (Messages.Count == 0)
	    {
	        Messages.Add(string.Empty);
	        ParameterPairs.Add(new List<Tuple<string, string>>());
	    }
	    AddParameterPair(Messages.Count - 1, param, value);
	    return this;
      }

      /// <summary>
      /// Adds a parameter pair to the last appended message. </summary>
      /// <param name="param"> parameter name </param>
      /// <param name="value"> parameter value </param>

      public CsException AddParameterPair(string param, int value)
      {
	    AddParameterPair(param, value.ToString());
	    return this;
      }

    /// <summary>
    /// Returns a detailed message. </summary>
    /// <returns> detailed message </returns>

    public string GetDetailMessage()
      {
	    StringBuilder sb = new StringBuilder();
	    using (StringWriter writer = new StringWriter(sb))
	    {

        for (int i = 0; i < Messages.Count; i++)
        {
            if (i > 0)
            {
                writer.WriteLine();
            }

            if (i > 0 && Messages[i] != null && Messages[i].Length > 0)
            {
                sb.Append(Messages[i]);
            }

            List<Tuple<string, string>> parms = ParameterPairs[i];
            if (parms != null)
            {
                for (int j = 0; j < parms.Count; j++)
                {
                    writer.WriteLine();

                    // empty key means no key (skip the <key>: pair)
                    if (parms[j].Item1.Length > 0)
                    {
                        writer.Write(" - ");
                        writer.Write(parms[j].Item1);
                        writer.Write(": ");
                    }
                    writer.Write(parms[j].Item2);
                }
            }
	    }

	    // Let sub-classes append more stuff
	    AppendDetailMessage(writer);
	    }

	    return sb.ToString();
      }

      protected virtual void AppendDetailMessage(StringWriter w)
      {
      }
}
}
