/*
 * Carries one discovered service from MdnsBrowser to ServiceFound handlers: its name with the
 * suffix stripped, its IPv4 address or the sender's address, its SRV port and its TXT attributes.
 * The properties are plain and settable, with no checks.
 */
using System;
using System.Collections.Generic;

namespace AppleTvRemote {
    internal sealed class ServiceFoundEventArgs : EventArgs {
        private string name;

        private string address;

        private ushort port;

        private Dictionary<string, string> attributes;

        public string Name { get { return this.name; } set { this.name = value; } }
        public string Address { get { return this.address; } set { this.address = value; } }
        public ushort Port { get { return this.port; } set { this.port = value; } }
        public Dictionary<string, string> Attributes { get { return this.attributes; } set { this.attributes = value; } }
    }
}
