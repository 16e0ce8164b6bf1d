/*
 * Animates a number inside a UILabel2 whenever the label's text changes. Awake subscribes to
 * textChanged, and each change starts AnimateNumber, which waits for the delay and pulls the
 * number out of the old and new text. It then runs either a random-digit roll (CountAnimation) or
 * a linear count from old to new (SerializedAnimation). Both end in StopAnimateNumber, which
 * writes the final text while unsubscribed so that the write does not start another animation.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text.RegularExpressions;

namespace Telreto.FxR.GUI
{
	public class TelretoCountUp : MonoBehaviour {
		
		[SerializeField]
		private float frameSecond = 0.05f ;
		[SerializeField]
		private UILabel2 animationTarget = null;
		[SerializeField]
		private float delay = 0f;
		[SerializeField]
		private float duration = 0f;
		[SerializeField]
		private bool isSerialized = false;
		
		private bool inAnimate = false;
		
		private string currentText = null;
		private string resultText	= null;
		private string prefix = string.Empty;
		private string suffix = string.Empty;
		
		private float passed = 0;
		private int target = 0;
		private int prev = 0;
		
		/// <summary>
		/// While this is false, the first run skips the rolling and shows the final value at once;
		/// every run then sets it to true.
		/// </summary>
		[SerializeField]
		private bool animateOnFirst = false;
		
		public float Duration
		{
			get
			{
				return duration;
			}
			set
			{
				duration = value;
			}
		}
		
		public void Awake()
		{
			if ( animationTarget != null )
			{
				animationTarget.textChanged += OnTextChanged;
			}
			else
				Debug.LogWarning("target is null!");
		}
		

		
		
		void OnTextChanged( string prev, string text )
		{
			if(animationTarget.gameObject.activeInHierarchy)
			{
				// Set before StopAnimateNumber so that the label it rewrites keeps the new text
				// rather than the previous target.
				resultText = text;
				StopAnimateNumber();
				StartCoroutine( AnimateNumber( prev, text ) );
			}
		}
		
		IEnumerator AnimateNumber( string prev, string text )
		{
			resultText = text;
			
			if(animationTarget.gameObject.activeInHierarchy)
				animationTarget.animateText = prev;
			
			yield return new WaitForSeconds( delay );
			
			target = 0;
			this.prev = 0;
			
			if( int.TryParse( text, out target ) && int.TryParse( prev, out this.prev ) && gameObject.activeInHierarchy )
			{
				if(isSerialized)
				{
					if(!inAnimate)
					{
						ResetValues(text, prev);
						inAnimate = true;
						StartCoroutine( SerializedAnimation( duration ) );
					}
					else
					{
						ResetValues(text, prev);
					}
				}
				else
				{
					if( !inAnimate )
					{
						ResetValues( text, prev );
						inAnimate = true;
						StartCoroutine( CountAnimation( duration ) );
					}
					else
					{
						ResetValues( text, prev );
					}
					
				}
			}
			else
			{
				// Reached when a value is not a plain integer, or when both are integers but the
				// object is inactive.
				int tempresult;
				if(!int.TryParse(text, out tempresult) || !int.TryParse(prev, out tempresult) )
				{
					// Regex.Split keeps the three captured groups, so text with digits splits into
					// five parts: empty, prefix, first digit run, suffix and empty. For "x12y" the
					// number part is "12".
					Regex reg = new Regex("(.*?)(\\d+)(.*)");
					string[] textArray = reg.Split(text);
					string[] prevArray = reg.Split(prev);
					
					if(textArray.Length != 5 || prevArray.Length != 5)
					{
						Debug.LogError("Cannot make count Animation : No Number");
						animationTarget.animateText = text;
					}
					else if(textArray[2].Length>0 && prevArray[2].Length>0)
					{	
						if(isSerialized)
						{
							if(!inAnimate)
							{
								prefix = textArray[1];
								suffix = textArray[3];
								
								int.TryParse(textArray[2], out target);
								int.TryParse(prevArray[2], out this.prev);
								
								ResetValues(textArray[2], prevArray[2]);
								inAnimate = true;
								StartCoroutine( SerializedAnimation( duration ) );
							}
							else
							{
								ResetValues(text, prev);
							}
						}
						else
						{
							if(!inAnimate)
							{
								prefix = textArray[1];
								suffix = textArray[3];
								
								ResetValues(textArray[2], prevArray[2]);
								int.TryParse(textArray[2], out target);
								int.TryParse(prevArray[2], out this.prev);
								inAnimate = true;
								StartCoroutine( CountAnimation( duration ) );
								
							}
							else
							{
								ResetValues(text, prev);
							}
						}
					}
					else
					{
						Debug.LogError("Cannot make count Animation : No Number");
						animationTarget.animateText = text;
					}
				}
				else
					Debug.LogError( "Label is inactive on Animation Section" );
			}
		}
		
		IEnumerator CountAnimation(float duration)
		{
			if(gameObject.activeInHierarchy )
			{
				while( animateOnFirst )
				{
					if( passed > duration )
						break;
					
					// The random digits match the target's width: a target of 345 gives bounds 100
					// and 999, and the upper bound of Random.Range for ints is exclusive.
					int randMax = (int)(Math.Pow( 10.0f, target.ToString().Length ) - 1);
					int RandMin = (int)(Math.Pow( 10.0f, target.ToString().Length -1 ));
					animationTarget.animateText = prefix + UnityEngine.Random.Range( RandMin ,randMax ) + suffix;
					yield return new WaitForSeconds( frameSecond );
					passed += frameSecond;
				}
			}
			animateOnFirst = true;
			animationTarget.animateText = prefix + currentText + suffix;
			
			// Waits one frame before handing over to StopAnimateNumber.
			yield return 1f;
			
			StopAnimateNumber();
			
		}
		
		IEnumerator SerializedAnimation(float duration)
		{
			
			while( animateOnFirst )
			{
				if( passed > duration )
					break;
				// Counts linearly from prev to target by the share of time elapsed: with prev 100
				// and target 200, half the duration gives 150.
				animationTarget.animateText = prefix + ( (int)( passed/duration * ( target - prev ) + prev
				                                               
				                                               ) ).ToString() + suffix;
				yield return new WaitForSeconds( frameSecond );
				passed += frameSecond;
			}
			animateOnFirst = true;
			animationTarget.animateText = prefix + currentText + suffix;
			
			yield return 1f;
			
			StopAnimateNumber();
		}
		
		
		public void StopAnimateNumber()
		{
			StopAllCoroutines();
			inAnimate = false;
			
			if( animationTarget != null )
			{
				// Assigning text would raise textChanged, so the handler is detached around the
				// write to avoid a restart.
				animationTarget.textChanged -= OnTextChanged;
				
				animationTarget.text = resultText;
				
				animationTarget.textChanged += OnTextChanged;
			}
		}
		
		private void ResetValues( string text, string prev)
		{
			// Only the elapsed time and the final digits are reset; prev is not used.
			passed = 0;
			currentText = text;
		}

		void OnDisable()
		{
			StopAnimateNumber();
		}
		
		public void OnDestroy()
		{
			if( animationTarget != null )
				animationTarget.textChanged -= OnTextChanged;
		}
	}
}
