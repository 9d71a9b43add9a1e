/*
 * Lays out an editor chain of encounter instances and sizes the parallax setup around it. Generate
 * destroys the previous instances, instantiates each template under this object side by side along
 * x, and tags each with its index and a layer. It then sizes the collider to the chain's combined
 * bounds, passes each background size to ParalaxEditorManager and the prop definitions to
 * ParalaxPropConfigurerStatic, and fires generatedEvent. Update pushes the same sizes every frame,
 * in edit mode too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Elrizo.Legends.View.Paralax
{
	[ExecuteInEditMode]
	public class ParalaxEditorEncounterManager : MonoBehaviour
	{
		public List<EncounterTemplate>     encounters;
		public List<ParalaxPropDefinition> paralaxPropDefinitions; // This will only work if properly aligned with each instance on the second array
		public List<EncounterTemplate>     instantiatedEncounter;
		public BoxCollider2D               collider;
		public UnityEvent                  generatedEvent;

		[ContextMenu( "Generate" )]
		public void Generate ()
		{
			// Making it safe for Editor
			foreach ( EncounterTemplate go in instantiatedEncounter )
			{
				if ( go != null )
				{
					// DestroyImmediate is used because Destroy cannot be called in edit mode.
					DestroyImmediate( go.gameObject );
				}
			}

			instantiatedEncounter.Clear();

			var offset = new Vector3( 0, 0, 0 );

			for ( int i = 0; i < encounters.Count; i++ )
			{
				EncounterTemplate original = encounters[ i ];
				EncounterTemplate instantiated = null;
				try
				{
					instantiated = original.Instantiate( transform );

					instantiated.GetTemplateDef();
					instantiated.templateDefinition.encounterNumber = i;

					instantiated.transform.localPosition = offset;
					// Widths 20 and 30 place the instances at x 0 and 20 and leave offset at 50;
					// an encounter that throws before this line adds no width.
					offset += new Vector3( instantiated.templateDefinition.size.x, 0f, 0f );
					instantiated.gameObject.MoveToLayer( "UnselectableLevelEditor" );
					instantiatedEncounter.Add( instantiated );
				}
				catch ( Exception e )
				{
					Debug.LogErrorFormat( "Error instantiating {0}", original.gameObject.name );

					DestroyImmediate( instantiated );
				}
			}

			var chainBound = instantiatedEncounter[ 0 ].TemplateBounds();

			foreach ( EncounterTemplate encounterTemplate in instantiatedEncounter )
			{
				chainBound.Encapsulate( encounterTemplate.TemplateBounds() );
			}

			collider.size = chainBound.size;
			// The box extends right of and below the collider's own origin: a 40 by 10 chain gives
			// offset (20, -5), spanning x 0 to 40 and y -10 to 0.
			collider.offset = new Vector2( chainBound.size.x / 2, -chainBound.size.y / 2 );

			var paralaxManager = FindObjectOfType<ParalaxEditorManager>();


			if ( paralaxManager != null )
			{
				paralaxManager.SetSizes( instantiatedEncounter
				                         .Select( template => template.selectedEncounterBkg.backgroundLimits.size )
				                         .ToList() );
			}

			var paralaxPropConfigurerStatic = FindObjectOfType<ParalaxPropConfigurerStatic>();

			// Props need both objects, because their parent transforms come from the parallax
			// manager's layers.
			if ( paralaxPropConfigurerStatic != null && paralaxManager != null )
			{
				paralaxPropConfigurerStatic.Generate(
						paralaxPropDefinitions.ExtendRepeating( instantiatedEncounter.Count ),
						paralaxManager.layersConfig.Select( config => config.go.transform ).ToList() );
			}

			generatedEvent.Invoke();
		}



		private void Update ()
		{
			var paralaxManager = FindObjectOfType<ParalaxEditorManager>();

			if ( paralaxManager != null )
			{
				paralaxManager.SetSizes( instantiatedEncounter
				                         .Select( template => template.selectedEncounterBkg.backgroundLimits.size )
				                         .ToList() );
			}
		}

	}
}
