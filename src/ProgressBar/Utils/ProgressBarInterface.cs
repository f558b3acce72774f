/*
 * Declares separate interfaces for increasing or decreasing a value by a float amount.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// Progress bar increment/decrement interface.
namespace ProgressBar.Utils
{
    public interface IIncrementable
    {
        void IncrementValue(float inc);
    }

    public interface IDecrementable
    {
        void DecrementValue(float dec);
    }
}
