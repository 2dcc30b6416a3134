// Stand-in for the live-expression library, written from this code's callers (not the product's
// source). ExpressionObserver<TSource>.Execute gives a value provider that evaluates an expression
// on a source, listens to PropertyChanged of the objects whose members the expression reads,
// recomputes synchronously on a change and then raises its own PropertyChanged ("Value").
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Obtics.Collections;

namespace Obtics.Values
{
	public interface IValueProvider
	{
		object Value { get; }
	}

	public interface IValueProvider<TType> : IValueProvider
	{
		new TType Value { get; }
	}

	public static class ExpressionObserver<TSource>
	{
		/// <summary>The live value of the expression on the source. Calls for a source that compares
		/// equal (by the comparer its type names) and the same expression share one provider.</summary>
		public static IValueProvider<TResult> Execute<TResult>(TSource source, Expression<Func<TSource, TResult>> expression)
		{
			return Cache<TResult>.Providers.GetOrCreate(source, new ExpressionKey(expression), () => new ExpressionValueProvider<TSource, TResult>(source, expression));
		}

		private static class Cache<TResult>
		{
			internal static readonly ObserverCache<IValueProvider<TResult>> Providers = new ObserverCache<IValueProvider<TResult>>();
		}
	}

	/// <summary>Compares expressions by their shape, members and constants, not by instance.</summary>
	internal sealed class ExpressionKey
	{
		private readonly List<object> _tokens = new List<object>();
		private readonly int _hashCode;

		public ExpressionKey(Expression expression)
		{
			new Flattener(_tokens).Visit(expression);
			HashCode hash = new HashCode();
			foreach(object token in _tokens)
			{
				hash.Add(token);
			}
			_hashCode = hash.ToHashCode();
		}

		public override int GetHashCode()
		{
			return _hashCode;
		}

		public override bool Equals(object obj)
		{
			ExpressionKey other = obj as ExpressionKey;
			return other != null && _tokens.SequenceEqual(other._tokens);
		}

		private sealed class Flattener : ExpressionVisitor
		{
			private readonly List<object> _tokens;
			private readonly List<ParameterExpression> _parameters = new List<ParameterExpression>();

			public Flattener(List<object> tokens)
			{
				_tokens = tokens;
			}

			public override Expression Visit(Expression node)
			{
				_tokens.Add(node == null ? null : (object)node.NodeType);
				_tokens.Add(node == null ? null : node.Type);
				return base.Visit(node);
			}

			protected override Expression VisitMember(MemberExpression node) { _tokens.Add(node.Member); return base.VisitMember(node); }
			protected override Expression VisitMethodCall(MethodCallExpression node) { _tokens.Add(node.Method); return base.VisitMethodCall(node); }
			protected override Expression VisitBinary(BinaryExpression node) { _tokens.Add(node.Method); return base.VisitBinary(node); }
			protected override Expression VisitUnary(UnaryExpression node) { _tokens.Add(node.Method); return base.VisitUnary(node); }
			protected override Expression VisitNew(NewExpression node) { _tokens.Add(node.Constructor); return base.VisitNew(node); }
			protected override Expression VisitConstant(ConstantExpression node) { _tokens.Add(node.Value); return base.VisitConstant(node); }

			// Parameters by position of first use, so names do not matter.
			protected override Expression VisitParameter(ParameterExpression node)
			{
				int index = _parameters.IndexOf(node);
				if(index < 0)
				{
					index = _parameters.Count;
					_parameters.Add(node);
				}
				_tokens.Add(index);
				return base.VisitParameter(node);
			}
		}
	}

	internal sealed class ExpressionValueProvider<TSource, TResult> : IValueProvider<TResult>, INotifyPropertyChanged
	{
		private readonly TSource _source;
		private readonly Func<TSource, TResult> _compiled;
		// For each member the expression reads: how to get the object it is read on, and its name.
		private readonly List<KeyValuePair<Func<TSource, object>, string>> _reads = new List<KeyValuePair<Func<TSource, object>, string>>();
		private Dictionary<INotifyPropertyChanged, HashSet<string>> _listening = new Dictionary<INotifyPropertyChanged, HashSet<string>>(ReferenceEqualityComparer.Instance);
		private TResult _value;

		public event PropertyChangedEventHandler PropertyChanged;

		public ExpressionValueProvider(TSource source, Expression<Func<TSource, TResult>> expression)
		{
			_source = source;
			_compiled = expression.Compile();
			foreach(MemberExpression read in new ReadCollector().Collect(expression.Body))
			{
				Expression<Func<TSource, object>> target = Expression.Lambda<Func<TSource, object>>(Expression.Convert(read.Expression, typeof(object)), expression.Parameters);
				_reads.Add(new KeyValuePair<Func<TSource, object>, string>(target.Compile(), read.Member.Name));
			}
			Recompute(false);
		}

		public TResult Value { get { return _value; } }

		object IValueProvider.Value { get { return _value; } }

		private void Recompute(bool notify)
		{
			Listen();
			TResult value = _compiled(_source);
			bool changed = !EqualityComparer<TResult>.Default.Equals(value, _value);
			_value = value;
			PropertyChangedEventHandler handler = PropertyChanged;
			if(notify && changed && handler != null)
			{
				handler(this, new PropertyChangedEventArgs("Value"));
			}
		}

		/// <summary>Listens to the objects read now, and stops listening to those no longer read.</summary>
		private void Listen()
		{
			Dictionary<INotifyPropertyChanged, HashSet<string>> now = new Dictionary<INotifyPropertyChanged, HashSet<string>>(ReferenceEqualityComparer.Instance);
			foreach(KeyValuePair<Func<TSource, object>, string> read in _reads)
			{
				INotifyPropertyChanged target;
				try
				{
					target = read.Key(_source) as INotifyPropertyChanged;
				}
				catch(NullReferenceException)
				{
					// A null on the path: nothing to listen to there until an earlier read changes.
					continue;
				}
				if(target == null)
				{
					continue;
				}
				HashSet<string> names;
				if(!now.TryGetValue(target, out names))
				{
					now.Add(target, names = new HashSet<string>());
				}
				names.Add(read.Value);
			}
			foreach(INotifyPropertyChanged old in _listening.Keys)
			{
				if(!now.ContainsKey(old))
				{
					old.PropertyChanged -= OnReadObjectChanged;
				}
			}
			foreach(INotifyPropertyChanged target in now.Keys)
			{
				if(!_listening.ContainsKey(target))
				{
					target.PropertyChanged += OnReadObjectChanged;
				}
			}
			_listening = now;
		}

		private void OnReadObjectChanged(object sender, PropertyChangedEventArgs e)
		{
			HashSet<string> names;
			if(_listening.TryGetValue((INotifyPropertyChanged)sender, out names) && (string.IsNullOrEmpty(e.PropertyName) || names.Contains(e.PropertyName)))
			{
				Recompute(true);
			}
		}

		/// <summary>The member reads on an object, outside nested lambdas (whose parameters are not
		/// bound at the top level).</summary>
		private sealed class ReadCollector : ExpressionVisitor
		{
			private readonly List<MemberExpression> _reads = new List<MemberExpression>();

			public List<MemberExpression> Collect(Expression body)
			{
				Visit(body);
				return _reads;
			}

			protected override Expression VisitMember(MemberExpression node)
			{
				if(node.Expression != null)
				{
					_reads.Add(node);
				}
				return base.VisitMember(node);
			}

			protected override Expression VisitLambda<T>(Expression<T> node)
			{
				return node;
			}
		}
	}
}
