/// <summary>
/// Action and function delegate shapes taking three plain arguments, then one or two by reference.
/// </summary>
internal delegate void RefArgAction<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3,  ref T4 arg4);
internal delegate TResult RefArgFunc<T1, T2, T3, T4, TResult>(T1 arg1, T2 arg2, T3 arg3,  ref T4 arg4);
internal delegate TResult RefPairFunc<T1, T2, T3, T4, T5, TResult>(T1 arg1, T2 arg2, T3 arg3,  ref T4 arg4,  ref T5 arg5);
