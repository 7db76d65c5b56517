using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

// The hosts' part: Unity runs the scene's frames, the Android side types commands in.
// A line naming a public method of CameraCtrl calls it (with its argument); any other line goes to Message.
CameraCtrl ctrl = Scene.Build();
Scene.Settle(ctrl);
System.Console.WriteLine(Scene.Describe(ctrl));
string line;
while ((line = System.Console.ReadLine()) != null)
{
	string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	if (words.Length == 0)
		continue;
	System.Console.WriteLine("> " + line);
	MethodInfo method = typeof(CameraCtrl).GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
	if (method != null)
		method.Invoke(ctrl, method.GetParameters().Select((p, i) => i + 1 < words.Length ? TypeDescriptor.GetConverter(p.ParameterType).ConvertFromInvariantString(words[i + 1]) : p.DefaultValue).ToArray());
	else
		ctrl.gameObject.SendMessage("Message", words[0]);
	Scene.Settle(ctrl);
	System.Console.WriteLine(Scene.Describe(ctrl));
}
