/// <summary>
/// Generic void delegate types that take zero to four typed arguments, for callbacks that return
/// nothing.
/// </summary>
public delegate void Delegate0Args();
public delegate void Delegate1Args<T>(T t);
public delegate void Delegate2Args<T1, T2>(T1 t1, T2 t2);
public delegate void Delegate3Args<T1, T2, T3>(T1 t1, T2 t2, T3 t3);
public delegate void Delegate4Args<T1, T2, T3, T4>(T1 t1, T2 t2, T3 t3, T4 t4);
