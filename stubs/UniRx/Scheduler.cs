// Replaces UniRx: IScheduler and Scheduler.MainThread. The main-thread scheduler runs its work
// inside frames, on the frame loop, when game time (Time.time) reaches its due time; it is also
// the scheduler that the timed operators of this replacement hand to System.Reactive.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using UnityEngine;
using RxScheduler = System.Reactive.Concurrency.IScheduler;

namespace UniRx
{
    public interface IScheduler
    {
        DateTimeOffset Now { get; }

        IDisposable Schedule(Action action);

        IDisposable Schedule(TimeSpan dueTime, Action action);
    }

    public static class Scheduler
    {
        public static readonly IScheduler MainThread = new MainThreadScheduler();

        /// <summary>Game code never runs on another thread here: work meant for the thread pool
        /// runs on the frame loop as well.</summary>
        public static readonly IScheduler ThreadPool = MainThread;

        internal static RxScheduler ToRx(this IScheduler scheduler)
        {
            return scheduler as RxScheduler ?? (RxScheduler)MainThread;
        }

        internal static RxScheduler Main => (RxScheduler)MainThread;
    }

    internal sealed class MainThreadScheduler : IScheduler, RxScheduler,
        System.Reactive.Concurrency.ISchedulerPeriodic, System.Reactive.Concurrency.IStopwatchProvider, IServiceProvider
    {
        sealed class Work : IDisposable
        {
            public double DueTime;
            public long Order;
            public Action Run;
            public volatile bool Cancelled;

            public void Dispose() => Cancelled = true;
        }

        static readonly object Gate = new object();
        static readonly List<Work> Queue = new List<Work>();
        static long nextOrder;
        static readonly DateTimeOffset Origin = DateTimeOffset.UtcNow;

        /// <summary>
        /// Now is the system clock at this class's first use plus Time.time, so it moves with game
        /// time and stands still while Time.timeScale is 0. In UniRx, Scheduler.MainThread.Now
        /// reads the system clock.
        /// </summary>
        public DateTimeOffset Now => Origin + TimeSpan.FromSeconds(Time.time);

        static Work Enqueue(TimeSpan dueTime, Action run)
        {
            var delay = dueTime < TimeSpan.Zero ? 0.0 : dueTime.TotalSeconds;
            Work work;
            lock (Gate)
            {
                work = new Work { DueTime = Time.time + delay, Order = nextOrder++, Run = run };
                Queue.Add(work);
            }
            MainThreadDispatcher.Wake();
            return work;
        }

        /// <summary>Runs, in due order, the work due at the start of the pass; work added
        /// meanwhile waits for the next frame.</summary>
        internal static void RunDue()
        {
            List<Work> due;
            var now = Time.time;
            lock (Gate)
            {
                if (Queue.Count == 0) return;
                due = Queue.FindAll(w => w.Cancelled || w.DueTime <= now);
                if (due.Count == 0) return;
                Queue.RemoveAll(w => w.Cancelled || w.DueTime <= now);
            }
            due.Sort((a, b) => a.DueTime != b.DueTime ? a.DueTime.CompareTo(b.DueTime) : a.Order.CompareTo(b.Order));
            for (var i = 0; i < due.Count; i++)
            {
                if (due[i].Cancelled) continue;
                try
                {
                    due[i].Run();
                }
                catch
                {
                    // The frame loop reports the exception; the rest of the pass waits a frame.
                    lock (Gate) { Queue.AddRange(due.GetRange(i + 1, due.Count - i - 1)); }
                    throw;
                }
            }
        }

        internal static void Clear()
        {
            lock (Gate) { Queue.Clear(); }
        }

        public IDisposable Schedule(Action action) => Enqueue(TimeSpan.Zero, action);

        public IDisposable Schedule(TimeSpan dueTime, Action action) => Enqueue(dueTime, action);

        public IDisposable Schedule<TState>(TState state, Func<RxScheduler, TState, IDisposable> action)
        {
            return Schedule(state, TimeSpan.Zero, action);
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<RxScheduler, TState, IDisposable> action)
        {
            var inner = new SingleAssignmentDisposable();
            var work = Enqueue(dueTime, () => inner.Disposable = action(this, state));
            return StableCompositeDisposable.Create(work, inner);
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<RxScheduler, TState, IDisposable> action)
        {
            // A due time taken from DateTimeOffset.UtcNow is measured against the game-time Now.
            // For example, if Now reads 10 s behind the system clock, UtcNow + 1 s lies 11 s
            // ahead, so the work runs after 11 s of game time.
            return Schedule(state, dueTime - Now, action);
        }

        public IDisposable SchedulePeriodic<TState>(TState state, TimeSpan period, Func<TState, TState> action)
        {
            var current = state;
            var gate = new SerialDisposable();
            void Arm() => gate.Disposable = Enqueue(period, () =>
            {
                current = action(current);
                Arm();
            });
            Arm();
            return gate;
        }

        public System.Reactive.Concurrency.IStopwatch StartStopwatch() => new GameStopwatch();

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(System.Reactive.Concurrency.ISchedulerPeriodic)
                || serviceType == typeof(System.Reactive.Concurrency.IStopwatchProvider))
            {
                return this;
            }
            return null;
        }

        sealed class GameStopwatch : System.Reactive.Concurrency.IStopwatch
        {
            readonly float start = Time.time;

            public TimeSpan Elapsed => TimeSpan.FromSeconds(Time.time - start);
        }
    }
}
