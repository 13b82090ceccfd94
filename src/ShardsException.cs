/*
 * Declares exception types for the shard code: a base ShardsException over System.Exception and
 * seven subclasses, each of which only passes a message to it.
 */
using System;

namespace CoreUtil
{
	/// <summary>
	/// Catching this type also catches every subclass below, because each derives from it directly
	/// and adds nothing but the message constructor.
	/// </summary>
	public class ShardsException : Exception
	{
		public ShardsException(string _message) : base(_message)
		{
		}
	}

	public class TemplateParseException : ShardsException
	{
		public TemplateParseException(string _message) : base(_message)
		{
		}
	}

	public class InvalidSharedStateEntryType : ShardsException
	{
		public InvalidSharedStateEntryType(string _message) : base(_message)
		{
		}
	}

	public class ScriptMessageConversionException : ShardsException
	{
		public ScriptMessageConversionException(string _message) : base(_message)
		{
		}
	}

	public class InvalidContentTypeException : ShardsException
	{
		public InvalidContentTypeException(string _message) : base(_message)
		{
		}
	}

	public class MultipleResponseHandlersException : ShardsException
	{
		public MultipleResponseHandlersException(string _message) : base(_message)
		{
		}
	}

	public class InvalidSessionIdException : ShardsException
	{
		public InvalidSessionIdException(string _message) : base(_message)
		{
		}
	}

	public class MissingScriptException : ShardsException
	{
		public MissingScriptException(string _message) : base(_message)
		{
		}
	}
}
