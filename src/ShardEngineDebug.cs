/*
 * Keeps a per-thread stack of trace modules chosen by scope name and sends log messages to the
 * module on top. DebugLogScope pushes a named scope when it is created and pops it when disposed,
 * so a using block brackets the scope; the shared name-to-module table is filled through
 * AddTraceModule.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;


namespace CoreUtil
{
	public class DebugLogScope : IDisposable
	{
		private string scope;

		/// <summary>
		/// Empty and null names push nothing, and Dispose checks the same condition, so pushes and
		/// pops stay paired.
		/// </summary>
		public DebugLogScope(string _scope)
		{
			scope = _scope;
			if (_scope != "" && _scope != null)
			{
				ShardEngineDebug.PushDebugScope(_scope);
			}
		}

		public void Dispose()
		{
			if (scope != "" && scope != null)
			{
				ShardEngineDebug.PopDebugScope();
			}
		}
	}

	public static class ShardEngineDebug
	{
		public static void PushDebugScope(string scope)
		{
			if (tlsScope == null)
			{
				tlsScope = new Stack<TraceModule>();
			}
			TraceModule t;
			// An unknown name still pushes a null entry, so its later pop stays balanced and
			// logging is off inside that scope.
			if (traceModules.TryGet(scope, out t))
			{
				currentTracer = t;
			}
			else
			{
				currentTracer = null;
			}
			
			tlsScope.Push(t);
		}

		public static void PopDebugScope()
		{
			if (tlsScope.Count > 0)
			{
				tlsScope.Pop();
			}

			// After a pop, the tracer falls back to the module of the enclosing scope.
			if(tlsScope.Count > 0)
			{
				currentTracer = tlsScope.Peek();
			}
			else
			{
				currentTracer = null;
			}
		}

		public static string GetCurrentScope()
		{
			if (tlsScope == null)
			{
				tlsScope = new Stack<TraceModule>();
			}
			if (tlsScope.Count > 0)
			{
				var curScope = tlsScope.Peek();
				// Looks the name up by module value; if no name maps to it, the default pair gives
				// a null name.
				return traceModules.ToList().FirstOrDefault(item => item.Value == curScope).Key;
			}
			return "";
		}

		public static void AddTraceModule(string _moduleName, TraceModule _module)
		{
			traceModules.AddIfNotExist(_moduleName, _module);
		}

		public static void DebugLog(TraceEventType _level, string _message)
		{
			if(currentTracer != null)
			{
				currentTracer.TraceSource.TraceData(_level, 0, _message);
				currentTracer.TraceSource.Flush();
			}
		}

		public static void LogException(System.Exception ex)
		{
			if(currentTracer != null)
			{
				currentTracer.TraceSource.TraceData(TraceEventType.Error, 0, ex.ToString());
				currentTracer.TraceSource.Flush();
			}
		}

		private static ThreadSafeDictionary<string, TraceModule> traceModules = new ThreadSafeDictionary<string, TraceModule>();
		/// <summary>
		/// Each thread starts with a null stack and tracer of its own, while traceModules is shared
		/// by all threads.
		/// </summary>
		[ThreadStatic] private static Stack<TraceModule> tlsScope = null; 
		[ThreadStatic] 
		private static TraceModule currentTracer = null;
	}
}
