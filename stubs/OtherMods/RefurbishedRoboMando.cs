/* Stand-in for the other mod Refurbished RoboMando (RefurbishedRoboMando): HiddenSkin, which switches a
   body's model to its hidden skin and fails when the body has no model to change. */
using System;
using RoR2;
using UnityEngine;

namespace RefurbishedRoboMando
{
    public class HiddenSkin : MonoBehaviour
    {
        // The model child shown while the hidden skin is on, by name under the model (e.g. "HiddenMesh").
        public string skinChildName = "HiddenMesh";
        public bool skinShown;

        public void ChangeSkin()
        {
            ModelLocator locator = GetComponent<ModelLocator>();
            Transform model = locator ? locator.modelTransform : null;
            if (!model) throw new InvalidOperationException(name + " has no model to change the skin of");
            Transform skin = model.Find(skinChildName);
            if (!skin) throw new InvalidOperationException(model.name + " has no child " + skinChildName);
            skinShown = !skinShown;
            skin.gameObject.SetActive(skinShown);
        }
    }
}
