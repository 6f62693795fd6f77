// Stand-in for I2 Localization (I2.Loc): no language data, so a term translates to itself; {[param]} parameters are filled; Localize writes to the text on its GameObject.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		static readonly Regex Param = new Regex(@"\{\[(.*?)\]\}");
		public static string CurrentLanguage { get; set; } = "English";
		public static string CurrentLanguageCode { get; set; } = "en";
		public static CultureInfo CurrentCulture
		{
			get { try { return CultureInfo.GetCultureInfo(CurrentLanguageCode); } catch (CultureNotFoundException) { return CultureInfo.InvariantCulture; } }
		}
		/// <summary>
		/// This is fixed at false here, while I2 Localization takes it from the current language.
		/// </summary>
		public static bool IsRight2Left => false;

		/// <summary>
		/// This stub returns Term unchanged and ignores overrideLanguage and the RTL options. I2
		/// Localization looks the term up in its language sources for the current or given
		/// language.
		/// </summary>
		public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
		{
			string translation = Term;
			if (applyParameters && localParametersRoot != null) ApplyLocalizationParams(ref translation, localParametersRoot);
			return translation;
		}

		public static string GetTranslation(string Term, Func<string, string> getParameter, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null)
		{
			string translation = GetTranslation(Term, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters, localParametersRoot);
			ApplyLocalizationParams(ref translation, getParameter);
			return translation;
		}

		public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
			=> GetTranslation(Term, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters, localParametersRoot, overrideLanguage);

		public static void ApplyLocalizationParams(ref string translation, Func<string, string> getParameter)
		{
			if (string.IsNullOrEmpty(translation) || getParameter == null) return;
			translation = Param.Replace(translation, m => getParameter(m.Groups[1].Value) ?? m.Value);
		}

		public static void ApplyLocalizationParams(ref string translation, GameObject root)
		{
			var managers = root.GetComponents<LocalizationParamsManager>();
			ApplyLocalizationParams(ref translation, p =>
			{
				foreach (var m in managers) { string v = m.GetParameterValue(p); if (v != null) return v; }
				return null;
			});
		}
	}

	public static class I2Utils
	{
		public static string ReverseText(string source)
		{
			if (source == null) return null;
			var chars = source.ToCharArray();
			Array.Reverse(chars);
			return new string(chars);
		}
	}

	public class TermsPopup : PropertyAttribute
	{
		public string Filter { get; }
		public TermsPopup(string filter = "") { Filter = filter; }
	}

	public class Localize : MonoBehaviour
	{
		public string mTerm = string.Empty, mTermSecondary = string.Empty;
		public string TermPrefix, TermSuffix;
		public bool IgnoreRTL;

		public string Term { get => mTerm; set => SetTerm(value); }
		public string SecondaryTerm { get => mTermSecondary; set => mTermSecondary = value; }

		void OnEnable() => OnLocalize();

		public void SetTerm(string primary) => SetTerm(primary, null);
		public void SetTerm(string primary, string secondary)
		{
			if (!string.IsNullOrEmpty(primary)) mTerm = primary;
			if (!string.IsNullOrEmpty(secondary)) mTermSecondary = secondary;
			OnLocalize(true);
		}

		public void OnLocalize(bool Force = false)
		{
			if (!Force && !isActiveAndEnabled) return;
			if (string.IsNullOrEmpty(mTerm)) return;
			string translation = LocalizationManager.GetTranslation(mTerm, true, 0, true, true, gameObject);
			translation = TermPrefix + translation + TermSuffix;
			// Only TextMeshPro and uGUI Text components receive the text here. I2's Localize also
			// drives many other kinds of targets.
			var tmp = GetComponent<TMPro.TMP_Text>();
			if (tmp != null) tmp.text = translation;
			var text = GetComponent<UnityEngine.UI.Text>();
			if (text != null) text.text = translation;
		}
	}

	public class LocalizationParamsManager : MonoBehaviour
	{
		[Serializable]
		public struct ParamValue { public string Name, Value; }
		public List<ParamValue> _Params = new List<ParamValue>();

		public string GetParameterValue(string ParamName)
		{
			foreach (var p in _Params) if (p.Name == ParamName) return p.Value;
			return null;
		}

		public void SetParameterValue(string ParamName, string ParamValue, bool localize = true)
		{
			int index = _Params.FindIndex(p => p.Name == ParamName);
			var value = new ParamValue { Name = ParamName, Value = ParamValue };
			if (index < 0) _Params.Add(value); else _Params[index] = value;
			if (localize) GetComponent<Localize>()?.OnLocalize(true);
		}
	}
}
