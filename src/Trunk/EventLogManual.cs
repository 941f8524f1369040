/*
 * Sends one analytics event whose name and parameters are set in the inspector. Log builds a
 * dictionary from the serialized name/value pairs and passes it to EventLog.Log, or sends the bare
 * event name when no usable pair remains.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class EventLogManual : MonoBehaviour
{
    [SerializeField]
    private string m_eventName;

    [SerializeField]
    private EventLogParameters[] m_parameters;

    [Serializable]
    public struct EventLogParameters
    {
        public string Name;
        public string Value;
    }

    public void Log()
    {
        // An event without a name sends nothing at all.
        if (string.IsNullOrEmpty(m_eventName))
        {
            return;
        }

        if (m_parameters == null || m_parameters.Length == 0)
        {
            EventLog.Log(m_eventName);
        }
        else
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            for (int i = 0; i < m_parameters.Length; i++)
            {
                // Entries with an empty Name are skipped and do not count toward args.
                if (string.IsNullOrEmpty(m_parameters[i].Name))
                {
                    continue;
                }

                if (string.IsNullOrEmpty(m_parameters[i].Value))
                {
                    // The placeholder is written back into the serialized array, so it stays in
                    // place for later calls.
                    m_parameters[i].Value = "*";
                }
                // Dictionary.Add throws ArgumentException on a repeated key, so every Name must be
                // unique.
                args.Add(m_parameters[i].Name, m_parameters[i].Value);
            }

            // If every entry was skipped, the event still goes out, just without arguments.
            if (args.Count > 0)
            {
                EventLog.Log(m_eventName, args);
            }
            else
            {
                EventLog.Log(m_eventName);
            }
        }
    }
}
