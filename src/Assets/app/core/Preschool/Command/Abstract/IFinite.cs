/*
 * Exposes one finish event carrying the finished object and its result.
 */
using System;
using UnityEngine;

namespace Preschool.Command
{
    public interface IFinite
    {
        event System.Action<Finite, Result> OnFinish;
    }
}
