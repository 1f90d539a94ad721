// The argument checks are called as Validation.Ensure.* from namespaces other than
// Zennorio.ArborSonic3D.Utils; the name stands for that namespace everywhere.
global using Validation = Zennorio.ArborSonic3D.Utils.Validation;
