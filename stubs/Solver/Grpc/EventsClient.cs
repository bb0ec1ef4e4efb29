// Stand-in for the solver client's event channel: the connection of one solver instance carries
// its iteration events, and an EventsClient forwards them to a delegate once its stream is started.
using System;
using System.Collections.Generic;
using Melmedex.Study.Fluent.Service.Impl;

namespace Melmedex.Study.Fluent.Service.Grpc
{
    public class FluentGrpcConnection
    {
        private readonly List<Action<int, double>> _listeners = new List<Action<int, double>>();

        internal FluentGrpcConnection(SolverController solver)
        {
            Solver = solver;
        }

        internal SolverController Solver { get; }

        internal void Subscribe(Action<int, double> listener)
        {
            _listeners.Add(listener);
        }

        internal void Publish(int iteration, double progress)
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener(iteration, progress);
            }
        }

        internal void Close()
        {
            _listeners.Clear();
        }
    }

    public class EventsClient
    {
        private readonly Action<int, double> _publish;
        private readonly FluentGrpcConnection _connection;
        private bool _started;

        public EventsClient(Action<int, double> publish, FluentGrpcConnection connection)
        {
            _publish = publish;
            _connection = connection;
        }

        public void StartEventsStream()
        {
            if (_started)
            {
                return;
            }

            _started = true;
            _connection.Subscribe(_publish);
        }
    }
}
