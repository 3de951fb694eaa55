using System.Threading.Tasks;

namespace System.Runtime.CompilerServices
{
		/// <summary>Represents a builder for asynchronous methods that return a task.</summary>
		internal struct AsyncTaskMethodBuilder
		{
				/// <summary>
				/// The task's only outcome is completion: SetResult passes null and nothing reads
				/// the value. A default-constructed builder has a null tcs, so every member except
				/// Start throws unless the builder came from Create.
				/// </summary>
				private TaskCompletionSource<object> tcs;

				/// <summary>Gets the Task instance.</summary>
				public Task Task => tcs.Task;

				/// <summary>Creates a new instance of the AsyncTaskMethodBuilder` class.</summary>
				/// <returns>The initialize AsyncTaskMethodBuilder` instance.</returns>
				public static AsyncTaskMethodBuilder Create() => new AsyncTaskMethodBuilder() { tcs = new TaskCompletionSource<object>() };

				/// <summary>Starts an async method.</summary>
				public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();

				/// <summary>Sets the result of the task.</summary>
				public void SetResult() => tcs.SetResult(null);

				/// <summary>Sets any exceptions caught during the task.</summary>
				public void SetException(System.Exception exception) => tcs.SetException(exception);
		}
		/// <summary>
		/// The builder never calls SetStateMachine. Start runs MoveNext synchronously, so code
		/// before the first incomplete await runs on the caller's thread.
		/// </summary>
		internal interface IAsyncStateMachine
		{
				void MoveNext();
				void SetStateMachine(IAsyncStateMachine stateMachine);
		}
		internal interface ICriticalNotifyCompletion : INotifyCompletion
		{
				/// <summary>
				/// UnsafeOnCompleted differs from OnCompleted only by this security attribute.
				/// </summary>
				[Security.SecurityCritical]
				void UnsafeOnCompleted(Action continuation);
		}
		internal interface INotifyCompletion { void OnCompleted(Action continuation); }
}
