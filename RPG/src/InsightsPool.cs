/*
 * Collects exceptions into a shared first-in first-out queue, each wrapped with an empty string
 * parameter map, and raises a flag once any has been added; GetMessage drains the queue one item
 * at a time and returns null when it is empty.
 */
using System;
using System.Collections.Generic;

public static class InsightsPool {
	public static bool errorReported;

	public static InsightsMessage AddMessage(Exception e) {
		InsightsMessage m = new InsightsMessage(e);
		MessageQueue.Enqueue(m);

		errorReported = true;

		return m;
	}
	
	public static InsightsMessage GetMessage() {
		if (MessageQueue.Count == 0)
			return null;
		return MessageQueue.Dequeue();
	}
	
	public static Queue<InsightsMessage> MessageQueue = new Queue<InsightsMessage>();

	public class InsightsMessage {
		public InsightsMessage(Exception e) {
			this.Exception = e;
			Parameters = new Dictionary<string, string>();
		}
		
		public Dictionary<string, string> Parameters { get; private set; }
		public Exception Exception { get; private set; }
	}
}
