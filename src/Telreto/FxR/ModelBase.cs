/*
 * Unity component base whose two virtual Init hooks, taking a Hashtable, do nothing until
 * overridden.
 */
using UnityEngine;
using System.Collections;

namespace Telreto.FxR
{
    public class ModelBase : MonoBehaviour
    {
        protected bool isWorking = false;

        public virtual void Init(Hashtable info)
        {

        }

        public virtual void Init(Hashtable info, int key)
        {

        }

    }
}
