/*
 * Watches a game connection from a coroutine on the supplied MonoBehaviour. About once a second it
 * compares the current Unix time with the connector's last receive time. It sends a ping after 5
 * seconds of silence and invokes the reconnect action after 10. Setup clears any earlier run
 * before storing the connector and starting the loop. DoEnabled pauses and resumes the checks.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Valtanor
{
    public class PingPong
    {
        private const int SEND_PING_TIME = 5;
        private const int RECONNECT_TIME = 10;

        private GameConnector _Connector;
        private Coroutine _Task;
        private Action _ReconnectAction;
        private readonly MonoBehaviour _Be;
        private bool _Enabled;

        private bool _isCleanup = false;

        public PingPong(MonoBehaviour be)
        {
            this._Be = be;
        }


        public void Setup(GameConnector connector, Action reconnect_action)
        {
            Cleanup();

            _Connector = connector;
            _ReconnectAction = reconnect_action;
            _Enabled = true;

            _Task = _Be.StartCoroutine(Tick());
        }

        public void DoEnabled(bool v)
        {
            if (_Enabled == v)
            {
                return;
            }

            if (v)
            {
                // Resetting the receive time on resume keeps the paused period from counting as
                // silence and triggering a reconnect.
                _Connector?.ResetLastRecvTime();
            }

            this._Enabled = v;
        }


        IEnumerator Tick()
        {
            do
            {
                var wait_t = 1f;

                if (!_Enabled)
                {
                    yield return new WaitForSeconds(wait_t);
                    continue;
                }

                var now_t = DateTimeOffset.Now.ToUnixTimeSeconds();
                var last_t = _Connector.GetLastRecvTime();
                var lost_t = now_t - last_t;

                if (lost_t >= RECONNECT_TIME)
                {
                    _ReconnectAction?.Invoke();
                    // Cleanup stops this coroutine and disables the checks, so the reconnect
                    // action fires at most once per Setup.
                    Cleanup();
                }
                else if (lost_t >= SEND_PING_TIME)
                {
                    NetworkHelper.SendPing();
                }

                yield return new WaitForSeconds(wait_t);
            } while (_isCleanup);
        }

        public void Cleanup()
        {
            if (_Task != null)
            {
                _Be.StopCoroutine(_Task);
                _Task = null;
            }

            _Connector = null;
            _ReconnectAction = null;
            _Enabled = false;

            _isCleanup = true;
        }
    }
}
