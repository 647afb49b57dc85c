/*
 * Sends TransportMessage requests over a WCF transport client one at a time, from a single
 * background thread. PushBackAndWait queues a command and calls Launch, which either starts the
 * loop thread or wakes it; the caller then blocks until the loop signals the result or an
 * exception. The loop moves through Stopped, Working, Waiting and Closing, guarded by _stateLock,
 * and parks on a one-slot semaphore when the queue is empty. Dispose switches to Closing, and the
 * loop then fails all still-queued commands.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using Dorlevex.Entropy.Client.Transport.WCF;
using Dorlevex.Entropy.Shared.Transport.WCF;
using Dorlevex.Utils;

namespace Dorlevex.Entropy.EPass.WebInstaller.Model
{
    /// <summary>
    /// Locks are always taken as _commands first, then _stateLock. Dispose takes only _stateLock,
    /// so the order never inverts.
    /// </summary>
    internal class CommandPipeline : IDisposable
    {
        private class Command
        {
            public EventWaitHandle WaitHandle;
            public TransportMessage Message;
            public Exception Exception;

            public Command(TransportMessage message)
            {
                this.Message = message;
            }
        }

        private PipelineState _state;
        private SemaphoreSlim _semaphore;

        private readonly WCFTransportClient _transport;
        private readonly LinkedList<Command> _commands = new LinkedList<Command>();
        private readonly object _stateLock = new object();

        public CommandPipeline(WCFTransportClient transport)
        {
            _transport = transport;
        }

        public TransportMessage PushBackAndWait(TransportMessage message)
        {
            // The handle is manual-reset, so it stays signalled after Set even though only one
            // caller waits on it.
            var command = new Command(message) { WaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset) };

            lock (_commands)
            {
                _commands.AddLast(command);
                Launch();
            }

            // Blocks until PipelineLoop sets the handle in its finally block, or in the shutdown
            // drain.
            command.WaitHandle.WaitOne();

            if (command.Exception != null)
                throw command.Exception;

            command.WaitHandle.Dispose();

            // On success the loop has replaced the request with the response.
            return command.Message;
        }

        private void Launch()
        {
            lock (_stateLock)
            {
                switch (_state)
                {
                    case PipelineState.Stopped:
                        var thread = new Thread(this.PipelineLoop) { Name = "CommandPipelineLoop" };
                        thread.Start();
                        // Both the thread start and this assignment happen under _stateLock. The
                        // loop's first state check therefore sees Working, not Stopped.
                        _state = PipelineState.Working;
                        break;
                    case PipelineState.Waiting:
                        // Wakes the loop parked in its second Wait call.
                        _semaphore.Release();
                        _state = PipelineState.Working;
                        break;
                    case PipelineState.Closing:
                        // The command is already queued when this is thrown, so the shutdown drain
                        // later fails it as well.
                        throw new Exception("Pipeline is closing.");
                }
            }
        }

        private void PipelineLoop()
        {
            Logger.InfoFormatted("Command pipeline is started.");
            // Created with a count of 1 and a maximum of 1. Every idle cycle takes the count and
            // later gives it back.
            _semaphore = new SemaphoreSlim(1, 1);

            while (true)
            {
                lock (_stateLock)
                {
                    if (_state == PipelineState.Closing)
                        break;
                }

                Command command = null;

                lock (_commands)
                {
                    if (_commands.Count > 0)
                    {
                        command = _commands.First.Value;
                        _commands.RemoveFirst();
                    }
                    else
                    {
                        lock (_stateLock)
                        {
                            // Takes the single count without blocking. The Wait after the close
                            // step then blocks until Launch or Dispose releases it.
                            _semaphore.Wait();
                            _state = PipelineState.Waiting;
                        }
                    }
                }

                try
                {
                    // This runs on every pass, so each command opens a fresh connection and an
                    // idle loop leaves the connection closed.
                    if (_transport.State != CommunicationState.Closed && _transport.State != CommunicationState.Closing)
                        _transport.Close();
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormatted("Can't close connection.");
                    Logger.LogWithInnerException(ex);
                }

                if (command == null)
                {
                    _semaphore.Wait();

                    lock (_stateLock)
                    {
                        if (_state == PipelineState.Closing)
                        {
                            _semaphore.Release();
                            break;
                        }
                        // Marking Working stops further Launch calls from releasing again. A
                        // second Release on this one-slot semaphore would throw.
                        _state = PipelineState.Working;
                    }

                    // Restores the count to 1 for the next idle cycle.
                    _semaphore.Release();
                    continue;
                }

                try
                {
                    if (_transport.State != CommunicationState.Opened)
                        _transport.Open();

                    var startTime = DateTime.Now;
                    Logger.NoticeFormatted("Begin communicate.");
                    // The response replaces the request in command.Message, which PushBackAndWait
                    // returns.
                    var response = _transport.Communicate(command.Message);
                    Logger.NoticeFormatted("End communicate ({0} s).", (DateTime.Now - startTime).TotalMilliseconds / 1000);
                    command.Message = response;
                }
                catch (Exception ex)
                {
                    command.Exception = ex;
                }
                finally
                {
                    // The caller is released on both success and failure.
                    command.WaitHandle.Set();
                }
            }
            lock (_commands)
            {
                foreach (var pending in _commands)
                {
                    pending.Exception = new Exception("Pipeline is closing.");
                    pending.WaitHandle.Set();
                }
                _commands.Clear();
            }

            // With the state set to Stopped, a later Launch starts a new thread, and that thread
            // creates a new semaphore.
            _semaphore.Dispose();
            _semaphore = null;

            lock (_stateLock)
            {
                _state = PipelineState.Stopped;
            }

            Logger.InfoFormatted("Command pipeline has stopped.");
        }

        /// <summary>
        /// Only signals the stop and returns without waiting for the thread. A Working loop notices
        /// Closing at its next check, while a Waiting one is woken here.
        /// </summary>
        public void Dispose()
        {
            lock (_stateLock)
            {
                var isWaiting = _state == PipelineState.Waiting;
                _state = PipelineState.Closing;

                if (isWaiting)
                    _semaphore.Release();
            }
        }
    }
}
