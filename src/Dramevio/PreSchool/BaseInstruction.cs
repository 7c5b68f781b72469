/*
 * Coroutine building blocks that combine several instructions into one. The base reports null as
 * Current, so a coroutine yielding one of these checks it again every frame until MoveNext returns
 * false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public abstract class BaseInstruction : IEnumerator
    {
        public bool IsDone { get; protected set; }

        object IEnumerator.Current
        {
            get
            {
                return null;
            }
        }

        public abstract bool MoveNext();

        public abstract void Reset();
    }

    public class WaitMultiple : BaseInstruction
    {
        readonly IEnumerator[] _enumerators;

        public WaitMultiple(params BaseInstruction[] enumerators)
        {
            _enumerators = enumerators;
        }

        /// <summary>
        /// Keeps running while any child is still running, so it ends only when all children have
        /// ended. Every child is advanced on each call, because |= does not short-circuit.
        /// </summary>
        public override bool MoveNext()
        {
            var ret = false;
            foreach( var e in _enumerators )
            {
                ret |= e.MoveNext();
            }
            return ret;
        }

        public override void Reset()
        {
            foreach( var e in _enumerators )
            {
                e.Reset();
            }
        }
    }

    public class WaitSome : BaseInstruction
    {
        readonly IEnumerator[] _enumerators;

        public WaitSome(params BaseInstruction[] enumerators)
        {
            _enumerators = enumerators;
        }

        /// <summary>
        /// Ends as soon as any child reports it is done. Every child is still stepped on each call,
        /// because &amp;= does not short-circuit.
        /// </summary>
        public override bool MoveNext()
        {
            var ret = true;
            foreach( var e in _enumerators )
            {
                ret &= e.MoveNext();
            }
            return ret;
        }

        public override void Reset()
        {
            foreach( var e in _enumerators )
            {
                e.Reset();
            }
        }
    }
}
