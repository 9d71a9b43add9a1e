/*
 * Switches groups of GameObjects on or off by named variant. SetVariant looks a name up in
 * variants and collects that variant's entries, then those of the variants it inherits,
 * recursively. It applies each entry's active flag to its GameObject and its setState event in
 * that order, so inherited entries come after the variant's own. An inherit link can invert its
 * flags, and inversions stack by XOR along the chain. OnValidate gives each variant a back
 * reference so its editor-side helpers can resolve and check names against this component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Metagame.Screens.Helpers
{
    public class VariantGOActivator : MonoBehaviour
    {
        public List<Variant> variants;

        public void SetVariant(string variantName)
        {
            foreach (var variantData in ResolveDatas(variantName))
            {
                if (variantData.go != null)
                {
                    variantData.go.SetActive(variantData.active);
                }

                // setState fires even when go is unset, so an entry can drive only the event.
                variantData.setState.Invoke(variantData.active);
            }
        }

        private List<GOVariantData> ResolveDatas(string variantName)
        {
            var result = new List<GOVariantData>();
            InnerResolve(variants, variantName, result, false, 0);
            return result;
        }

        private void InnerResolve(
            List<Variant> variants,
            string variantName,
            List<GOVariantData> datas,
            bool invert,
            int depth
        )
        {
            // Depth counts inherit steps, so a chain more than ten links deep throws just like a
            // cycle; A inheriting B inheriting A throws once depth reaches 11.
            if (depth > 10)
            {
                throw new Exception("Loop detected");
            }

            // An unknown name adds nothing and ends that branch silently; with duplicate names
            // only the first matching variant counts.
            var variant = variants.FirstOrDefault(variant1 => variant1.name == variantName);
            if (variant != null)
            {
                datas.AddRange(variant.data.Select(data => data.Clone(invert)));

                foreach (var inheritedVariantData in variant.inherited)
                {
                    // For example, if A inherits B inverted and B inherits C inverted, C's entries
                    // get true ^ true = false and keep their flags.
                    InnerResolve(
                        variants,
                        inheritedVariantData.name,
                        datas,
                        inheritedVariantData.invert ^ invert,
                        depth + 1
                    );
                }
            }
        }

        public bool ValidateVariants(List<Variant> theVariants)
        {
            if (theVariants.Count < 2)
            {
                return true;
            }

            // The first variant's GameObject list is the reference; every other variant's list
            // must pass ScrambledEquals against it, and one mismatch returns false.
            var refValues = theVariants[0].data.Select(data => data.go).ToList();
            for (int i = 1; i < theVariants.Count; i++)
            {
                var goList = theVariants[i].data.Select(data => data.go).ToList();
                if (!refValues.ScrambledEquals(goList))
                {
                    return false;
                }
            }

            return true;
        }

        void OnValidate()
        {
            foreach (var variant in variants)
            {
                // parentForDebug is NonSerialized, so it is set again here each time OnValidate
                // runs.
                variant.parentForDebug = this;
            }
        }

        [Serializable]
        public class Variant
        {
            public string name;
            public List<InheritedVariantData> inherited;
            public List<GOVariantData> data;

            [NonSerialized]
            public VariantGOActivator parentForDebug;

            /// <summary>
            /// Depends on parentForDebug, which only OnValidate sets.
            /// </summary>
            private List<GOVariantData> resolvedDatas => parentForDebug.ResolveDatas(name);

            public bool ValidateVariants(List<InheritedVariantData> inheritedVariant)
            {
                // True when every inherited name exists among the owner's variants; an empty list
                // passes.
                return inheritedVariant.All(
                    variantData => parentForDebug.variants.Any(variant => variant.name == variantData.name)
                );
            }
        }

        [Serializable]
        public class GOVariantData
        {
            public GameObject go;
            public bool active;
            public UnityEventBool setState;

            public GOVariantData Clone(bool inverted = false)
            {
                // Shares the GameObject and event references and flips active only when inverted
                // is true.
                return new GOVariantData()
                {
                    go = go,
                    active = active ^ inverted,
                    setState = setState
                };
            }
        }

        [Serializable]
        public class InheritedVariantData
        {
            public string name;
            public bool invert;
        }
    }
}
