using System;

public static class Program
{
    /// <summary>
    /// Bubble sort in place: two neighbours swap while compareMethod(first, second) is true, so
    /// "a is farther than b" sorts nearest first. Equal items keep their order.
    /// </summary>
    public static void CommonSort<T>(T[] sortArray, Func<T, T, bool> compareMethod)
    {
        bool flag;
        do
        {
            flag = false;
            for (int i = 0; i < sortArray.Length - 1; i++)
            {
                if (compareMethod(sortArray[i], sortArray[i + 1]))
                {
                    T t = sortArray[i];
                    sortArray[i] = sortArray[i + 1];
                    sortArray[i + 1] = t;
                    flag = true;
                }
            }
        } while (flag);
    }
}
