/* Stand-in for the COM runtime's CoCreateInstance (ole32), for Mono on a machine without COM.
 * It looks the CLSID up in the file "registry" beside this library (a line: CLSID, a space, the
 * assembly-qualified name of a managed class), creates that class in the running Mono and hands back
 * the interface asked for from the object's COM-callable wrapper. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>
#include <mono/jit/jit.h>

#define REGDB_E_CLASSNOTREG ((int)0x80040154)

typedef int (*query_interface)(void *unknown, const void *iid, void **object);
typedef unsigned (*release)(void *unknown);

/* Calls a static one-argument method of the corlib; NULL when it throws. */
static MonoObject *call(const char *name_space, const char *class_name, const char *method, void *argument)
{
	MonoClass *klass = mono_class_from_name(mono_get_corlib(), name_space, class_name);
	MonoObject *exception = NULL;
	MonoObject *result = mono_runtime_invoke(mono_class_get_method_from_name(klass, method, 1), NULL, &argument, &exception);
	return exception ? NULL : result;
}

int CoCreateInstance(const unsigned char *clsid, void *outer, unsigned context, const void *iid, void **object)
{
	char key[37], path[4096], line[1024];
	const unsigned char *g = clsid;
	Dl_info self;
	FILE *registry;
	int found = 0;
	MonoObject *type, *instance, *unknown;
	void *wrapper;

	*object = NULL;
	snprintf(key, sizeof key, "%02X%02X%02X%02X-%02X%02X-%02X%02X-%02X%02X-%02X%02X%02X%02X%02X%02X",
		g[3], g[2], g[1], g[0], g[5], g[4], g[7], g[6], g[8], g[9], g[10], g[11], g[12], g[13], g[14], g[15]);
	dladdr((void *)CoCreateInstance, &self);
	snprintf(path, sizeof path, "%.*sregistry", (int)(strrchr(self.dli_fname, '/') + 1 - self.dli_fname), self.dli_fname);
	if (!(registry = fopen(path, "r")))
		return REGDB_E_CLASSNOTREG;
	while (!found && fgets(line, sizeof line, registry))
		found = strncmp(line, key, 36) == 0 && line[36] == ' ';
	fclose(registry);
	if (!found)
		return REGDB_E_CLASSNOTREG;
	line[strcspn(line, "\r\n")] = 0;

	type = call("System", "Type", "GetType", mono_string_new(mono_domain_get(), line + 37));
	instance = type ? call("System", "Activator", "CreateInstance", type) : NULL;
	unknown = instance ? call("System.Runtime.InteropServices", "Marshal", "GetIUnknownForObject", instance) : NULL;
	if (!unknown)
		return REGDB_E_CLASSNOTREG;
	wrapper = *(void **)mono_object_unbox(unknown);
	int result = ((query_interface)(*(void ***)wrapper)[0])(wrapper, iid, object);
	((release)(*(void ***)wrapper)[2])(wrapper);
	return result;
}
