/*
 * Runs work on separate threads and hands each result back on Unity's main thread. Run wraps a
 * function and a callback in a BackgroudTask, RunAsync stores the task in the list and starts its
 * thread, and run sets a volatile flag when the work ends. Update, called once per frame by Unity,
 * polls that flag and calls OnFinished, so callbacks run on the main thread in a later frame, not
 * on the worker thread.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Threading;

public abstract class BackgroudTaskBase
{
	public abstract bool IsFinished { get; }
	public abstract void OnStart();
	public abstract void OnFinished();
}

public class BackgroudTask<T> : BackgroudTaskBase
{
	/// <summary>
	/// Volatile so that the main thread's IsFinished check sees the write made on the worker
	/// thread.
	/// </summary>
	private volatile bool finished;
	private System.Func<T> action;
	private System.Action<T> callback;
	private T result;

	public BackgroudTask(System.Func<T> asyncAction, System.Action<T> resultCallback)
	{
		finished = false;
		action = asyncAction;
		callback = resultCallback;
	}

	public override bool IsFinished { get { return finished; } }

	public override void OnStart()
	{
		System.Threading.Thread thr = new System.Threading.Thread(new ThreadStart(run));
		thr.Start();
	}

	private void run()
	{
		finished = false;
		try {
			result = action();
		} catch (System.Exception ex) {
			Debug.LogError(ex.Message); // the callback gets the default result
		}
		finished = true;
	}

	public override void OnFinished()
	{
		callback(result);
	}
}

public class BackgroundWorker : MonoBehaviour {

	public static BackgroundWorker current;
	private List<BackgroudTaskBase> tasks = new List<BackgroudTaskBase>();

	void Awake()
	{
		current = this;
	}

	void Start()
	{
		current = this;
	}

	void Update()
	{
		List<BackgroudTaskBase> freed = new List<BackgroudTaskBase>();

		foreach (var task in tasks)
		{
			if (task.IsFinished)
			{
				freed.Add(task);
			}
		}

		// Removing from a separate list avoids changing tasks while the first loop is enumerating
		// it.
		foreach (var free in freed)
		{
			tasks.Remove(free);
			free.OnFinished();
		}
	}

	public void Run<T>(System.Func<T> asyncAction, System.Action<T> resultCallback)
	{
		RunAsync(new BackgroudTask<T>(asyncAction, resultCallback));
	}

	public void RunAsync(BackgroudTaskBase task)
	{
		tasks.Add(task);
		task.OnStart();
	}
}
