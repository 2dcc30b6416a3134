// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// A database function call as an expression: a function name called with the arguments, or a
// pattern with {0}, {1}.. places the arguments fill. A value argument goes into the text as a
// parameter (@p1, @p2.. numbered by the unique marker) and is listed in Parameters; an expression
// argument goes in as its own text.
using System;
using System.Collections.Generic;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	[Serializable]
	public partial class DbFunctionCall : IExpression
	{
		private string _functionName;
		private object[] _parameters;
		private Dictionary<string, object> _queryParameters = new Dictionary<string, object>();

		/// <summary>parameters may be null for a call without arguments.</summary>
		public DbFunctionCall(string functionName, object[] parameters)
		{
			_functionName = functionName;
			_parameters = parameters;
		}

		/// <summary>The parameters of the text the last ToQueryText gave, by name.</summary>
		public Dictionary<string, object> Parameters { get { return _queryParameters; } }

		/// <summary>"name(a, b)", or the pattern filled with the arguments when it has a {0};
		/// "name()" without arguments.</summary>
		public virtual string ToQueryText(ref int uniqueMarker, bool inHavingClause)
		{
			_queryParameters = new Dictionary<string, object>();
			object[] arguments = _parameters ?? new object[0];
			string[] texts = new string[arguments.Length];
			for(int i = 0; i < arguments.Length; i++)
			{
				IExpression expression = arguments[i] as IExpression;
				if(expression != null)
				{
					texts[i] = expression.ToQueryText(ref uniqueMarker, inHavingClause);
					DbFunctionCall call = expression as DbFunctionCall;
					if(call != null)
					{
						foreach(KeyValuePair<string, object> parameter in call.Parameters)
						{
							_queryParameters.Add(parameter.Key, parameter.Value);
						}
					}
				}
				else
				{
					uniqueMarker++;
					texts[i] = "@p" + uniqueMarker;
					_queryParameters.Add(texts[i], arguments[i]);
				}
			}
			if(arguments.Length > 0 && _functionName.Contains("{0}"))
			{
				return String.Format(_functionName, texts);
			}
			return _functionName + "(" + String.Join(", ", texts) + ")";
		}
	}
}
