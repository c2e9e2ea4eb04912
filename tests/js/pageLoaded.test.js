// PageLoaded (src/wwwroot/js/app.js) on the markup of the About and FAQ accordions: a click on a
// title opens its answer and closes the others of the same parent.
const test = require('node:test');
const assert = require('node:assert');
const fs = require('node:fs');
const path = require('node:path');
const vm = require('node:vm');

// Just enough of a document for the script: elements with attributes and classes, found by id or
// by one [name="value"] attribute.
function element(attributes, ...classes) {
    const list = new Set(classes);
    return {
        getAttribute: name => attributes[name],
        classList: {
            contains: name => list.has(name),
            remove: name => list.delete(name),
            toggle: (name, on) => ((on ?? !list.has(name)) ? list.add(name) : list.delete(name)),
        },
    };
}

test('a title opens its answer alone, and closes it again', () => {
    const ids = ['#collapseOne', '#collapseTwo', '#collapseThree'];
    const titles = ids.map((id, i) => element({ 'data-toggle': 'collapse', 'data-target': id }, 'expand-title', ...(i ? ['collapsed'] : [])));
    const answers = ids.map((id, i) => element({ id: id.slice(1), 'data-parent': '#accordion' }, 'collapse', ...(i ? [] : ['show'])));
    const all = [...titles, ...answers];
    const document = {
        querySelector: selector => all.find(e => '#' + e.getAttribute('id') === selector),
        querySelectorAll: selector => {
            const [, name, value] = selector.match(/^\[([\w-]+)="(.*)"\]$/);
            return all.filter(e => e.getAttribute(name) === value);
        },
    };
    const page = vm.createContext({ document });
    vm.runInContext(fs.readFileSync(path.join(__dirname, '../../src/wwwroot/js/app.js'), 'utf8'), page);
    const shown = () => answers.map(a => a.classList.contains('show'));
    const collapsed = () => titles.map(t => t.classList.contains('collapsed'));

    page.PageLoaded();
    titles[2].onclick();
    assert.deepStrictEqual(shown(), [false, false, true]);
    assert.deepStrictEqual(collapsed(), [true, true, false]);

    titles[2].onclick();
    assert.deepStrictEqual(shown(), [false, false, false]);
    assert.deepStrictEqual(collapsed(), [true, true, true]);
});
