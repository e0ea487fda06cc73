using UnityEngine;
using System;

/// <summary>
/// The first time this object awakes, trick the garbage collector into making its heap of a pre-defined size.
/// </summary>
/// 
/// <remarks>
/// This means that the code will be delayed until the game loads (or at least, the level), giving an effect like a
/// level loading screen (which lets the garbage collector allocate more memory as it needs it during the game).
///
/// [URL=http://stackoverflow.com/questions/1497602/can-i-change-net-heap-size-programmatically-in-c-sharp]
/// How? Allocate huge amounts of memory. Then eventually think to collect garbage.
/// This doesn't actually use the memory, so even if it runs out of memory, you can still recover that garbage memory.
/// The garbage collector doesn't with well with this unexpected and unusual allocation pattern, so it creates more
/// segments, which we call the "heap".
/// [/URL]
/// </remarks>
public class EmbiggenHeap : MonoBehaviour
{
    public int megabytesToAllocate;

    private void Awake()
    {
        // For example, 100 megabytes give 100 * 1048576 / 1024 = 102400 arrays of 1 KB each.
        const int atATime = 1024;
        const int bytes = 1048576;
        // The product overflows int above 2047 megabytes.
        int amount = megabytesToAllocate * bytes / atATime;
        byte[][] waste = new byte[amount][];
        for (int i = 0; i < amount; i++)
            waste[i] = new byte[atATime];
        // Dropping the only reference lets GC.Collect reclaim all the arrays, leaving the heap
        // grown.
        waste = null;
        GC.Collect();
    }
}
