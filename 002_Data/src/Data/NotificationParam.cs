/*
 * Binds a key string to a bool setter and getter delegate pair.
 */
using System;

namespace Data
{
    public struct NotificationParam
    {
        public string key;
        public Action<bool> setter;
        public Func<bool> getter;
    }}
