/*
 * Declares concrete UnityEvent subclasses for string, string-and-double, int, double, bool and
 * ExMasterData payloads.
 */
using UnityEngine;
using UnityEngine.Events;

public class StringEvent : UnityEvent<string> { }
public class StringDoubleEvent : UnityEvent<string, double> { }
public class IntEvent : UnityEvent<int> { }
public class DoubleEvent : UnityEvent<double> { }
public class BoolEvent : UnityEvent<bool> { }
public class MasterEvent : UnityEvent<ExMasterData> { }
